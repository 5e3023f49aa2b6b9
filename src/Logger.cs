/*
 * Appends timestamped lines to a log file in the configured download location, using a system-wide
 * named mutex so that separate processes can share the file. The constructor reads the path and
 * the level once from Settings. logMsg writes error lines when the level is at least 1, and info
 * lines only at level 2 or higher. clearLog deletes the file under the same mutex.
 */
using System;
using System.IO;
using System.Threading;

/**
 * 
 *  A thread safe logging class. Can be used by GUI and Daemon, recording to 
 *  the same file.
 * 
 */
namespace doppler
{
    public class Logger
    {
        public string strPath;
        // 0 = No logging
        // 1 = Error logging
        // 2 = Informational logging
        public int intLevel; 

        /// <summary>
        /// The path and level are captured here, so later Settings changes do not reach an existing
        /// Logger.
        /// </summary>
        public Logger() {
            Settings settings = new Settings();
            strPath = settings.DownloadLocation + "\\doppler.log";
            intLevel = settings.LogLevel;
            
        }

        public void logMsg(string strMessage, bool boolError, string strComponent) {
            if (intLevel > 0) {
                string strLogLine = "";
                StreamWriter mywriter = null;
                // logMsg and clearLog use the same mutex name, which keeps appends and deletion
                // from interleaving.
                Mutex myMutex = new Mutex(false, "dopplerlog");
                if (boolError) {
                    // Always log errors
                    strLogLine = "[" + DateTime.Now.ToString() + "] [" + strComponent + "] [E] " + strMessage;
                } else if (intLevel > 1) {
                    // Only log info messages it user selected it
                    strLogLine = "[" + DateTime.Now.ToString() + "] [" + strComponent + "] [I] " + strMessage;
                }

                // An empty line means an info message below level 2, so nothing is written and the
                // mutex is never waited on.
                if (strLogLine != "") {
                    myMutex.WaitOne();
                    try {
                        // Append mode recreates the file if clearLog deleted it.
                        mywriter = new StreamWriter(strPath, true);
                        mywriter.WriteLine(strLogLine);
                    } catch (Exception e) {
                        System.Windows.Forms.MessageBox.Show(e.Message);
                    } finally {
                        if (mywriter != null)
                            mywriter.Close();
                        myMutex.ReleaseMutex();
                    }
                }
                myMutex.Close();

            }

        }

        public void clearLog() {

            Mutex myMutex = new Mutex(false, "dopplerlog");

            myMutex.WaitOne();
            try {
                if (File.Exists(strPath)) {
                    File.Delete(strPath);
                }
            } finally {
                myMutex.ReleaseMutex();
                myMutex.Close();
            }
        }
    }
}
