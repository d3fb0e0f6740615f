/*
 * Builds an event search request from one location and wraps the service's raw result as a list of
 * event entities for the caller.
 */
using System.Collections.Generic;
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.Commands
{
    public class WebServiceEventFinderCommand : WebServiceCommand
    {
        public WebServiceEventFinderCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
        {
        }

        internal override CommandParameters GetCommandParameters()
        {
            CommandParameters commandParameters = new CommandParameters();
            // Invariant formatting keeps the decimal point, so 52.5 goes out as "52.5" even where
            // the current culture would write "52,5".
            commandParameters.Add("lat", Args.Location.Coordinate.Latitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
            commandParameters.Add("lon", Args.Location.Coordinate.Longitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
            return commandParameters;
        }

        internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
        {
            return new WebServiceEventArgs((IList<IEventEntity>)result);
        }
    }
}
