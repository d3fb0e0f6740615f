using System;
using Evvador.Interfaces;

namespace Evvador.Nullables
{
    #region NullLogger
    /// <summary>
    /// Logs nothing.
    /// </summary>
    public class NullLogger : ILogger
    {
        private static readonly ILogger m_instance = new NullLogger();

        public static ILogger Instance
        {
            get { return m_instance; }
        }

        private NullLogger()
        {
        }

        public void Log(string message)
        {
        }

        public void Log(Exception ex)
        {
        }

        public void LogFormat(string format, params object[] args)
        {
        }

        public void LogFormat(IFormatProvider provider, string format, params object[] args)
        {
        }
    }
    #endregion

    #region NullTemplateEngine
    /// <summary>
    /// Passes the message through unchanged.
    /// </summary>
    public class NullTemplateEngine : ITemplateEngine
    {
        private static readonly ITemplateEngine m_instance = new NullTemplateEngine();

        public static ITemplateEngine Instance
        {
            get { return m_instance; }
        }

        private NullTemplateEngine()
        {
        }

        public string Process(string Message)
        {
            return Message;
        }
    }
    #endregion

    #region NullUserChatSettings
    public class NullUserChatSettings : UserChatSettings
    {
        private static readonly IUserChatSettings m_instance = new NullUserChatSettings();

        public static IUserChatSettings Instance
        {
            get { return m_instance; }
        }

        private NullUserChatSettings() : base(string.Empty, string.Empty)
        {
        }
    }
    #endregion

    #region NullWebServiceCommand
    /// <summary>
    /// The command a lookup returns when there is none. Its Args are WebServiceCommandArgs.Empty
    /// and it was never queued, so it throttles nothing.
    /// </summary>
    public class NullWebServiceCommand : WebServiceCommand
    {
        private static readonly WebServiceCommand m_instance = new NullWebServiceCommand();

        public static WebServiceCommand Instance
        {
            get { return m_instance; }
        }

        private NullWebServiceCommand() : base(null, null, NullLogger.Instance)
        {
        }

        internal override CommandParameters GetCommandParameters()
        {
            return CommandParameters.Empty;
        }

        internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
