// Stand-in for the editing engine's log (WordRake.Engine.Logging): once turned on, each finished
// rake appends a line to a file named after the application.
using System;
using System.IO;

namespace WordRake.Engine
{
    public static class Logging
    {
        private static string _logFile;
        private static string _machineName;

        /// <summary>
        /// Turns the log on; with an empty path it is written in the temp folder. The flags are
        /// not read by the stand-in.
        /// </summary>
        public static void enable_Log(int flags, string path, string machineName, string appName)
        {
            _logFile = Path.Combine(string.IsNullOrEmpty(path) ? Path.GetTempPath() : path, appName + ".log");
            _machineName = machineName;
        }

        internal static void Write(string line)
        {
            if (_logFile != null)
            {
                File.AppendAllText(_logFile, DateTime.Now.ToString("u") + " " + _machineName + " " + line + Environment.NewLine);
            }
        }
    }
}
