/*
 * Holds timed log entries in the newest ShowLogger, whose Update drops each entry once Time.time
 * passes its showTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


public class LogData
{
    public LogType type;
    public bool write2file;
    /// <summary>
    /// The default of -1 is below any Time.time, so an entry left unset is dropped on the next
    /// Update.
    /// </summary>
    public float showTime = -1;
    public string showStr = string.Empty;
}


public class ShowLogger : MonoBehaviour {


    static ShowLogger Self;

    List<LogData> logDatas = new List<LogData>();



    // Use this for initialization
    void Start () {
        // A newer instance destroys the older one's whole GameObject, so only the latest stays in
        // Self.
        if (Self != null)
        {
            Object.Destroy(Self.gameObject);
        }
        Self = this;            
	}

    public static bool openLog = false;
	
	// Update is called once per frame
	void Update () {
        // Loops over a copy because entries are removed from logDatas inside the loop.
        LogData[] data = logDatas.ToArray();
         if (data != null)
        {

            StringBuilder sb = new StringBuilder();
            int len = data.Length;
            for (int i = 0; i < len; i++)
            {
                LogData entry = data[i];

                if (entry.showTime < Time.time)
                {
                    logDatas.Remove(entry);
                }
                else
                {
                    if (entry.write2file)
                    {

                    }
                }
            }

            string text = sb.ToString();
            if (!string.IsNullOrEmpty(text))
            {

            }
        }        
    }
}
