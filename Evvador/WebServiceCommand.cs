/*
 * Runs one web service request and reports its outcome through events. Execute asks the web
 * service for a request built from the command info and the subclass's GetCommandParameters. It
 * fetches and deserializes the response with a new StandardHttpHandler, then raises
 * RequestComplete with arguments from GetWebServiceEventArgs. Any exception along the way is
 * logged and turned into a RequestException event, and Redo simply runs Execute again.
 */
using System;
using Evvador.Interfaces;
using Evvador.Commands;
using Evvador.Nullables;

namespace Evvador
{
	public abstract class WebServiceCommand : ICommand
	{
        protected IWebServiceCommandInfo m_cmdInfo;

        public event WebServiceEventHandler RequestComplete;
        public event WebServiceEventHandler RequestException;

        /// <summary>
        /// Handlers run synchronously on the calling thread; with none attached, nothing happens.
        /// </summary>
        public void OnRequestComplete(WebServiceEventArgs e)
        {
            if (RequestComplete != null)
            {
                RequestComplete(this, e);
            }
        }

        public void OnRequestException(WebServiceEventArgs e)
        {
            if (RequestException != null)
            {
                RequestException(this, e);
            }
        }

        public static WebServiceCommand Empty
        {
            get { return NullWebServiceCommand.Instance; }
        }

        public bool IsNull
        {
            get { return (this is NullWebServiceCommand == true); }
        }

        /// <summary>
        /// Starts as WebServiceCommandArgs.Empty. Subclasses read the location from it, so set it
        /// before Execute.
        /// </summary>
        private WebServiceCommandArgs m_args = WebServiceCommandArgs.Empty;
        public WebServiceCommandArgs Args
        {
            get { return m_args; }
            set { m_args = value; }
        }

        private DateTime m_queued;
        public DateTime Queued
        {
            get { return m_queued; }
            set { m_queued = value; }
        }

        private IWebService m_webService;
        public IWebService WebService
        {
            get { return m_webService; }
            set { m_webService = value; }
        }

        /// <summary>
        /// The constructor's argument overwrites this NullLogger default.
        /// </summary>
        private ILogger m_logger = NullLogger.Instance;

        public WebServiceCommand(IWebService webService, IWebServiceCommandInfo cmdInfo, ILogger logger)
        {
            m_webService = webService;
            m_cmdInfo = cmdInfo;
            m_logger = logger;
        }

        internal abstract CommandParameters GetCommandParameters();
        internal abstract WebServiceEventArgs GetWebServiceEventArgs(Object result);

        public virtual void Execute()
        {
            IHttpHandler handler = new StandardHttpHandler();
            System.IO.Stream stream = System.IO.Stream.Null;
            IHttpRequestInfo requestInfo = null;

            // OnRequestComplete sits inside the try, so an exception thrown by a RequestComplete
            // handler is also logged and reported as a RequestException.
            try
            {
                requestInfo = WebService.GetHttpWebRequest(m_cmdInfo, GetCommandParameters());
                Object result = handler.GetResponse<Object>(requestInfo, m_cmdInfo.StreamDeserializer);
                OnRequestComplete(GetWebServiceEventArgs(result));
            }
            catch (Exception e)
            {
                m_logger.Log(e);
                // A TypeDescription of Post, for example, gives "Post exception!!!".
                string msg = string.Format("{0} exception!!!", m_cmdInfo.TypeDescription);
                OnRequestException(new WebServiceEventArgs(e, msg));
            }
            finally
            {
                stream.Close();
            }
        }

        public virtual void Redo()
        {
            Execute();
        }

    }
}
