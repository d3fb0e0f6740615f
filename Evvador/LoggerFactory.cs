using System;
using System.IO;
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
    public class LoggerFactory
    {
        static LoggerFactory()
        {
            m_instance = new LoggerFactory();
        }

        private static LoggerFactory m_instance;
        public static LoggerFactory Instance
        {
            get { return m_instance; }
        }
        
        private ILogger m_logger = NullLogger.Instance;
        public ILogger Logger
        {
            get { return m_logger; }
            set { m_logger = value; }
        }
    	
        
        // ------------
        // constructor
        // ------------
        private LoggerFactory()
        {
            SetLogger();
        }
		
        private void SetLogger()
        {
            string fileName = string.Format("LogFile {0:yyyy-MM-dd}.txt", DateTime.Now);
            Logger = new FileLogger(GetLogFilePath(fileName));
        }

        private static string GetLogFilePath(string fileName)
        {
            return Path.Combine(PathUtility.GetApplicationDirectory(), fileName);
        }
    }
}
