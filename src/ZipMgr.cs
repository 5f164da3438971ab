/*
 * Queues zip downloads by URL, runs up to AppConfig.MaxMediaDownloadCount of them at once, saves
 * each archive under AppConfig.ZipFilePath and extracts it into a folder named after the file.
 * CheckTasks runs on a two-second timer that begins in Start, moving waiting tasks into the
 * running list and starting a coroutine for each. The static AddTask and Clear forward to the
 * instance set in Start, so calls made before Start are dropped. An archive already on disk is
 * extracted without downloading. Results go to each task's OnResult callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

public class ZipMgr : MonoBehaviour {
    /// <summary>
    /// This is the delay, in seconds, between queue checks.
    /// </summary>
    const float checkTaskTime = 2f;
    static ZipMgr _This;

    /// <summary>
    /// URLs ever queued. A URL is accepted once until Clear empties this set or its download
    /// fails; Clear leaves the queues as they are.
    /// </summary>
    HashSet<string> hasTasks = new HashSet<string> ();
    /// <summary>
    /// These are the tasks whose coroutines have started. The count limits how many new tasks
    /// CheckTasks may start.
    /// </summary>
    List<ZipTask> doingTasks = new List<ZipTask> ();
    /// <summary>
    /// Waiting tasks are first in, first out: CheckTasks takes them from the front.
    /// </summary>
    List<ZipTask> waittingTasks = new List<ZipTask> ();
    /// <summary>
    /// Counts extracted entries across all archives and is never reset. With indicatorStep at 1,
    /// every entry yields a frame.
    /// </summary>
    int doneCount = 0;
    int indicatorStep = 1;


    void Start () {
        _This = this;
        if (!Directory.Exists (AppConfig.ZipFilePath)) {
            Directory.CreateDirectory (AppConfig.ZipFilePath);
        }

        Invoke ("CheckTasks", checkTaskTime);
    }


    void CheckTasks () { 
        // For example, a limit of 3 with 1 running and 5 waiting gives 2 free, so the first two
        // waiting tasks start. Running past the limit gives a negative count, and nothing starts.
        int freeCount = AppConfig.MaxMediaDownloadCount - doingTasks.Count;
        freeCount = freeCount > waittingTasks.Count ? waittingTasks.Count : freeCount;
        if (freeCount > 0) {
            List<ZipTask> starting = waittingTasks.GetRange (0, freeCount);
            waittingTasks.RemoveRange (0, freeCount);
            doingTasks.AddRange (starting);
            foreach (ZipTask task in starting) {
                StartCoroutine (GoDowanload (task));
            }
        }
        // Rescheduling on each run makes this a fixed polling loop.
        Invoke ("CheckTasks", checkTaskTime);
    }

    void addTask (ZipTask task) {
        // A URL already queued, running or extracted is ignored.
        if (hasTasks.Contains (task.URL))
            return;

        hasTasks.Add (task.URL);
        waittingTasks.Add (task);
    }

    public static void AddTask (ZipTask task) {
        if (_This != null) {
            _This.addTask (task);
        }
    }

    IEnumerator GoDowanload (ZipTask task) {
        string localPath = Path.Combine (AppConfig.ZipFilePath, Utility.GUFunc.URLToFileName (task.URL));
        // A saved archive is reused. The method then ends without yielding.
        if (File.Exists (localPath)) {
            StartCoroutine (UnzipWithPath (task));
        } else if (Application.internetReachability != NetworkReachability.NotReachable) {
            WWW www = new WWW (task.URL);
            yield return www;

            if (www.isDone && www.error == null) {
                string zipPath = Path.Combine (AppConfig.ZipFilePath, Utility.GUFunc.URLToFileName (task.URL));
                try {
                    using (System.IO.FileStream fs = System.IO.File.Open (zipPath, System.IO.FileMode.Create)) {
                        fs.Write (www.bytes, 0, www.bytes.Length);
                        fs.Close ();
                        // The stream is closed first so that UnzipWithPath can open the file for
                        // reading.
                        StartCoroutine (UnzipWithPath (task)); 
                    }
                } catch (Exception e) {
                    // The zip could not be saved (a full or read-only disk): reported like a failed download.
                    hasTasks.Remove (task.URL);
                    if (task.OnResult != null)
                        task.OnResult (false, e.Message);
                }
            } else {
                // A failed download is reported and its URL may be queued again.
                hasTasks.Remove (task.URL);
                if (task.OnResult != null)
                    task.OnResult (false, www.error);
            }
            www.Dispose ();
        } else {
            hasTasks.Remove (task.URL);
            if (task.OnResult != null)
                task.OnResult (false, "当前无网络");
        }
        // This runs after every branch. The slot is freed as soon as the download part ends, even
        // while extraction is still running.
        doingTasks.Remove (task);
    }

    IEnumerator UnzipWithPath (ZipTask task) {
        string zipFileName = Utility.GUFunc.URLToFileName (task.URL);
        string localPath = Path.Combine (AppConfig.ZipFilePath, zipFileName);
        // For example, "pack.zip" gives the folder "pack".
        string folderName = zipFileName.Replace (".zip", string.Empty);
        ZipEntry entry = null;
        ZipInputStream zipInStream = new ZipInputStream (File.OpenRead (localPath));
        string dirPath = string.Format ("{0}/{1}", AppConfig.ZipFilePath, folderName);
        if (!Directory.Exists (dirPath)) {
            Directory.CreateDirectory (dirPath);
        }
        // The flag tells the finally block whether the loop ended normally or through an
        // exception.
        bool unzipped = false;
        try {
            while ((entry = zipInStream.GetNextEntry ()) != null) {
                UnzipFile (entry, zipInStream, dirPath);
                doneCount++;
                // Yielding inside a try that has only a finally is allowed. It spreads the
                // extraction over frames.
                if (doneCount % indicatorStep == 0)
                    yield return new WaitForEndOfFrame ();
            }
            unzipped = true;
        } finally {
            // A corrupt zip or an entry that can't be written ends the unzip: the zip is closed
            // and the caller is told it failed.
            if (!unzipped) {
                zipInStream.Close ();
                if (task.OnResult != null)
                    task.OnResult (false, "解压失败");
            }
        }


        try {
            // On the success path the stream is closed here. A failure to close reports false with
            // the exception text.
            zipInStream.Close ();
            if (task.OnResult != null)
                task.OnResult (true, "Succ");
        } catch (Exception e) {
            if (task.OnResult != null)
                task.OnResult (false, e.ToString ());
        }
    }

    static void UnzipFile (ZipEntry entry, ZipInputStream zipInStream, string dirPath) {
        FileStream fileStream = null;
        try {
            // Directory entries and nameless entries are skipped. Each file name goes through the
            // same URLToFileName mapping as the archive URL.
            if (!string.IsNullOrEmpty (entry.Name) && !IsDirectory (entry.Name)) {
                string fileName = Utility.GUFunc.URLToFileName (entry.Name);
                string filePathName = string.Format ("{0}/{1}", dirPath, fileName);
                if (File.Exists (filePathName))
                    File.Delete (filePathName);
                fileStream = File.Create (filePathName);
                int size = 2048;
                byte[] data = new byte[2048];
                while (true) {
                    // Read returns data for the current entry only, and 0 at that entry's end.
                    size = zipInStream.Read (data, 0, data.Length);
                    if (size > 0) {
                        fileStream.Write (data, 0, size);
                    } else {
                        break;
                    }
                }

                fileStream.Close ();
            }
        } catch (Exception e) {
            // The partial file is closed and the error logged. The rethrow lets UnzipWithPath's
            // finally report the failure.
            if (fileStream != null)
                fileStream.Close ();
            Debug.Log (e.ToString ());
            throw;
        }
    }

    static bool IsDirectory (string path) {
        // A trailing slash of either kind marks a directory. The caller makes sure the path is not
        // empty.
        if ((path[path.Length - 1] == '/') || (path[path.Length - 1] == '\\')) {
            return true;
        }
        return false;
    }


    void _Clear () {
        hasTasks.Clear ();
    }

    public static void Clear () {
        if (_This != null) {
            _This._Clear ();
        }
    }
}
