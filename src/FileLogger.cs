/*
 * Buffers log lines in memory and appends them to a file in persistent storage every 3 seconds.
 * Start empties the file and then begins the repeating Tick. Add calls made before Start are
 * dropped.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;
using System.Text;

public class FileLogger : MonoBehaviour {
	static FileLogger Self = null;

	List<string> strLogs = new List<string>();

	const bool openLog = true;
	const bool InitAppClear = true;

	// Use this for initialization
	void Start () {
		Self = this;
		// FileMode.Create truncates the log left from the previous run.
		using( FileStream file = File.Open( Application.persistentDataPath+"/FileLogger.txt" , FileMode.Create )){
			file.Close();
		}
		Tick();
	}
	
	// 保存日志
	void Tick () {
		if( strLogs.Count > 0 ){
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach( string str in strLogs ){
				sb.Append(str + "\n");
			}
			string text = sb.ToString();
			using( FileStream file = File.Open( Application.persistentDataPath+"/FileLogger.txt" , FileMode.Append )){
				StreamWriter sw = new StreamWriter(file);
				sw.Write( text );
				sw.Close();
				file.Close();
			}
			// Lines are cleared only after the write, and Tick reschedules itself whether or not
			// anything was written.
			strLogs.Clear();
		}

		Invoke( "Tick" ,3 );
	}

	void _Add( string str ){
		this.strLogs.Add( str );
	}
	
	public static void Add( string strlog ){
		if( Self != null ){
			Self._Add( strlog );
		}
	}


}
