/*
 * Asks the web service for the newest application version. It sends no parameters and wraps
 * whatever the service returns as an IVersionInfo in event args for the base WebServiceCommand.
 */
using Evvador.Interfaces;

namespace Evvador.Commands
{
    /// <summary>
    /// This class is used to query an external web service for the 
    /// newest version of the mobile application.
    /// </summary>
    public class WebServiceVersionCheckerCommand: WebServiceCommand
    {
        #region ctor
        public WebServiceVersionCheckerCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
        {
        }
        #endregion

        internal override CommandParameters GetCommandParameters()
        {
            // With no parameters, any name={placeholder} left in the command URI is cut to name=
            // by WebService.GetHttpWebRequest.
            return CommandParameters.Empty;
        }

		internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
		{
			return new WebServiceEventArgs((IVersionInfo)result);
		}
    }
}
