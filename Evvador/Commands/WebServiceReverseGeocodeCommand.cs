/*
 * Sends one location's latitude and longitude as "lat" and "lon", formatted the same way as the
 * event search, and produces no event args from the result.
 */
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.Commands
{
    public class WebServiceReverseGeocodeCommand : WebServiceCommand
    {
        public WebServiceReverseGeocodeCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
        {
        }

        internal override CommandParameters GetCommandParameters()
        {
            CommandParameters commandParameters = new CommandParameters();
            // Invariant culture keeps '.' as the decimal separator whatever the current culture
            // is.
            commandParameters.Add("lat", Args.Location.Coordinate.Latitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
            commandParameters.Add("lon", Args.Location.Coordinate.Longitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
            return commandParameters;
        }

        internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
        {
            return null;
        }
    }
}
