/*
 * Builds the request for fetching geotags around the current map origin. The base
 * WebServiceCommand asks for parameters, this class supplies lat and lon, and it wraps the
 * service's result as a tag list in event args. Args must already carry MapInfo before parameters
 * are built.
 */
using System.Collections.Generic;
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.Commands
{
    /// <summary>
    /// This class is used to fetch GeoTags from an external web service.
    /// </summary>
    public class WebServiceTagFinderCommand : WebServiceCommand, IMapAwareWebServiceCommand
    {
        #region ctor
        public WebServiceTagFinderCommand(IWebServiceCommandInfo cmdInfo, IWebService webService, ILogger logger)
            : base(webService, cmdInfo, logger)
        {
        }
        #endregion

        internal override CommandParameters GetCommandParameters()
        {
            CommandParameters cmdParams = new CommandParameters();
			// Invariant culture keeps a dot as the decimal separator, so 59.5 is sent as "59.5"
			// even under a locale that writes "59,5".
			cmdParams.Add("lat", Args.MapInfo.Origin.Latitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
			cmdParams.Add("lon", Args.MapInfo.Origin.Longitude.ToString(CultureInfo.InvariantCulture.NumberFormat));
			
            return cmdParams;
        }

		internal override WebServiceEventArgs GetWebServiceEventArgs(object result)
		{
			// A non-null result of any other type makes this cast throw InvalidCastException.
			return new WebServiceEventArgs((IList<IGeoTag>)result);
		}
	}
}
