/*
 * Asks the service for the friend list with no parameters and hands the raw result back as a list
 * of people.
 */
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador.Commands
{
    public class WebServiceFriendFinderCommand : WebServiceCommand
    {
        public WebServiceFriendFinderCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
        {
        }

        internal override CommandParameters GetCommandParameters()
        {
            return CommandParameters.Empty;
        }

        internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
        {
            // A result of any other type makes the cast throw InvalidCastException, while a null
            // result passes through as null.
            return new WebServiceEventArgs((IList<IPerson>)result);
        }
    }
}
