using System;
using System.IO;

namespace Telbeno.Zalsatia.Logger
{
    /// <summary>
    /// Writes the add-in's errors to its log file, ZALSATIAAddIn.log in the temp folder.
    /// </summary>
    public static class AddInTrace
    {
        private static readonly object _lock = new object();

        private static readonly string _logFile = Path.Combine(Path.GetTempPath(), "ZALSATIAAddIn.log");

        /// <summary>
        /// Appends the time and the exception, with its stack trace, to the log file.
        /// </summary>
        public static void WriteException(Exception ex)
        {
            lock (_lock)
            {
                File.AppendAllText(_logFile, DateTime.Now.ToString("u") + " " + ex + Environment.NewLine);
            }
        }
    }
}
