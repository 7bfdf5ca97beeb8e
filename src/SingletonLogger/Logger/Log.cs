using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SingletonLogger.Logger
{
    /// <summary>
    /// Application wide logger: hands every message to the registered observers and keeps it in
    /// the log file of the data folder.
    /// </summary>
    public sealed class Log
    {
        public enum Level
        {
            Verbose,
            Warning,
            Error,
            SplashMessage
        }

        private static readonly Log m_instance = new Log();
        private readonly List<ILog> m_observers = new List<ILog>();
        private readonly object m_lock = new object();
        private readonly string m_logFileName = MiveDor.Tools.BLShared._DataDumpFolder + "\\log.txt";

        private Log()
        {
        }

        public static Log Instance
        {
            get { return m_instance; }
        }

        public void RegisterObserver(ILog observer)
        {
            lock (m_lock)
            {
                m_observers.Add(observer);
            }
        }

        public void LogMsg(string logMessage, Level level)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, level, logMessage);
            lock (m_lock)
            {
                foreach (ILog observer in m_observers)
                {
                    observer.LogMsg(logMessage, level);
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_logFileName));
                    File.AppendAllText(m_logFileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A message that cannot be written is still handed to the observers.
                }
            }
        }

        /// <summary>
        /// Shows the log file with the viewer FileWriter.ViewDump starts.
        /// </summary>
        public void ViewLog()
        {
            Process p = new Process();
            p.StartInfo.FileName = "iexplore.exe";
            p.StartInfo.Arguments = "\"" + m_logFileName + "\"";
            p.Start();
        }
    }
}
