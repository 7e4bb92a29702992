/*
 * Writes timestamped lines to one log file through a static writer that every method shares. Open
 * must be called first. Until then, and after Close, each write method returns without writing
 * anything. Method entry and exit lines and the levelled messages (Alert through Warning) all go
 * to the same file, and each line is flushed as soon as it is written.
 */
using System;
using System.IO;
namespace WebofficeNet
{
    class Logger
    {
        public const string MySQLFormatExact = "yyyy-MM-dd HH:mm:ss.fff";
        static public void Open(string LogPath)
        {
            // CreateText truncates any existing file at LogPath, so each Open starts a fresh log.
            fileStream = File.CreateText(LogPath);
            fileStream.AutoFlush = true;
        }
        static public void EnterMethod(string className, string methodename)
        {
            // Close drops the writer, so logging after Close is a silent no-op.
            if ((fileStream == null) || !fileStream.BaseStream.CanWrite) return;
            fileStream.WriteLine(DateTime.Now.ToString(MySQLFormatExact) + " Enter method, class: " + className + " method: " + methodename);
            fileStream.Flush();
        }
        static public void ExitMethod(string className, string methodename)
        {
            if ((fileStream == null) || !fileStream.BaseStream.CanWrite) return;
            fileStream.WriteLine(DateTime.Now.ToString(MySQLFormatExact) + " Exit method, class: " + className + " method: " + methodename);
            fileStream.Flush();
        }
        static public void Close()
        {
            try
            {
                // Close can be called more than once: after the first call the writer is null and
                // later calls return at once. Any exception from closing is swallowed.
                if (fileStream == null) return;
                fileStream.Close();
                fileStream = null;
            }
            catch (Exception) { }
        }
        static public void LogAlert(int Id, string message)
        {
            WriteLog("Alert", Id, message);
        }
        static public void LogInformation(int Id, string message)
        {
            WriteLog("Information", Id, message);
        }
        static public void LogCritical(int Id, string message)
        {
            WriteLog("Critical", Id, message);
        }
        static public void LogDebug(int Id, string message)
        {
            WriteLog("Debug", Id, message);
        }
        static public void LogError(int Id, string message)
        {
            WriteLog("Error", Id, message);
        }
        static public void LogWarning(int Id, string message)
        {
            WriteLog("Warning", Id, message);
        }
        /// <summary>
        /// The single writer shared by all logging methods; it is null before Open and after Close.
        /// </summary>
        static StreamWriter fileStream;
        static private void WriteLog(string type, int id, string message)
        {
            if ((fileStream == null) || !fileStream.BaseStream.CanWrite) return;
            string format = "{0} - {1} - {2} - {3}";
            // Continuation lines are indented with a tab, so "a\nb" at Id 5 becomes "<time> -
            // Error - 5 - a", then a line "\tb". The message must not be null, because Replace is
            // called on it.
            string line = string.Format(format, DateTime.Now.ToString(MySQLFormatExact), type, id, message.Replace("\n", "\n\t"));
            fileStream.WriteLine(line);
            fileStream.Flush();
        }
    }
}
