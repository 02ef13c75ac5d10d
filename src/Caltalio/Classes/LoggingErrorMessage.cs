/*
 * Appends one timestamped line per call to a daily file named Error_yyyyMMdd.log in the given
 * folder, creating the folder first if it does not exist.
 */
using System;
using System.IO;

namespace LoggingErrorMessage
{
    public class LoggingErrorMessage
    {
        public static void WriteErrorLog(string folder, string module, string function, string message)
        {
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "Error_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + module + " " + function + ": " + message + Environment.NewLine);
        }
    }
}
