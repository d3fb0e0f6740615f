/*
 * Builds the request parameters for posting a location to a web service, and the message reported
 * after a successful post. Execute in WebServiceCommand calls GetCommandParameters to form the
 * request, then passes the deserialized response to GetWebServiceEventArgs.
 */
using System;
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.Commands
{
	public class WebServicePostCommand : WebServiceCommand
	{        
        /// <summary>
        /// Resolved from the IoC container for each new command; it is used only when the URI asks
        /// for an address.
        /// </summary>
        private IGeocoder m_geocoder = IoC.Resolve<IGeocoder>();

        public WebServicePostCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
		{
		}

        internal override CommandParameters GetCommandParameters()
        {
            CommandParameters parameters = new CommandParameters();
            // Cell tower codes are sent only for cell tower locations, in addition to any
            // coordinate sent below.
            if (Args.Location is CellTowerLocation)
            {
                CellTowerLocation ctLocation = Args.Location as CellTowerLocation;
                parameters.Add("mnc", ctLocation.CellTowerInfo.MobileNetworkCode.ToString());
                parameters.Add("mcc", ctLocation.CellTowerInfo.MobileCountryCode.ToString());
                parameters.Add("lac", ctLocation.CellTowerInfo.LocationAreaCode.ToString());
                parameters.Add("cellid", ctLocation.CellTowerInfo.CellID.ToString());
            }

            if (Args.Location.Coordinate != Coordinate.Empty)
            {
                // Invariant culture keeps a dot as the decimal separator, so 52.5 is sent as
                // "52.5" and never as "52,5".
                parameters.Add("lat", Args.Location.Coordinate.Latitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
                parameters.Add("lon", Args.Location.Coordinate.Longitude.ToString(CultureInfo.InvariantCulture.NumberFormat));                
            }

            // Reverse geocoding runs only when the URI text contains {address} after its first
            // character.
            if (m_cmdInfo.Uri.ToString().IndexOf("{address}") > 0)
            {
                IAddress addr = m_geocoder.CoordinateToAddress(Args.Location.Coordinate);
                // WebService escapes it, so an & is not read as a parameter separator.
                parameters.Add("address", addr.FullAddress.Trim());
            }
            return parameters;
        }

        internal override WebServiceEventArgs GetWebServiceEventArgs(Object result)
        {
            // The response object is not read. The format 0.0# prints one or two decimals, so
            // 52.5678 and 13 give "L:52.57,13.0 posted to" followed by the service name.
            return new WebServiceEventArgs(true, string.Format("L:{0:0.0#},{1:0.0#} posted to {2}", Args.Location.Coordinate.Latitude, Args.Location.Coordinate.Longitude, WebService.Name));
        }
	}
}
