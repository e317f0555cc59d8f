using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

using ZensaLix.Command.Data.LocalHost;

namespace ZensaLix.Command
{
    /// <summary>
    /// A log named after the class that asked for it. Every log of the run writes to one file,
    /// LogPrefix + "_" + AppInstanceGuid + ".log" in the folder LogFolderPrefix under the user's
    /// local application data.
    /// </summary>
    public class Log
    {
        public enum LogLevel
        {
            Disabled,
            Fatal,
            Error,
            Warn,
            Info,
            Debug,
            Verbose,
        }

        /// <summary>
        /// A message is written only when its level is at or below this one. Disabled writes
        /// nothing.
        /// </summary>
        public static LogLevel BaseLogLevel = LogLevel.Error;
        public static string LogPrefix = "Log";
        public static string LogFolderPrefix = "Log";

        // Worker threads log too, so each line is appended under this lock.
        private static readonly object s_FileLock = new object();

        private readonly string m_Name;

        private Log(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// The log of the calling class, usually from a static field initializer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Log GetThisLog()
        {
            return new Log(new StackFrame(1).GetMethod().DeclaringType.Name);
        }

        public void Debug(string message)
        {
            Write(LogLevel.Debug, message);
        }

        public void Warning(string message)
        {
            Write(LogLevel.Warn, message);
        }

        /// <summary>
        /// Each detail is appended to the line after the message.
        /// </summary>
        public void Error(string message, params object[] details)
        {
            Write(LogLevel.Error, details.Length == 0 ? message : message + " " + string.Join(" ", details));
        }

        public void Error(Exception ex, string message)
        {
            Write(LogLevel.Error, message + " " + ex);
        }

        private void Write(LogLevel level, string text)
        {
            if (BaseLogLevel == LogLevel.Disabled || level > BaseLogLevel)
            {
                return;
            }

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LogFolderPrefix);
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}{4}", DateTime.Now, level, m_Name, text, Environment.NewLine);

            // A log that cannot be written never stops the program.
            try
            {
                lock (s_FileLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, LogPrefix + "_" + LocalHostManager.AppInstanceGuid + ".log"), line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
