/*
 * Names the placeholder tokens, each wrapped in braces, that web service URIs use for values such
 * as credentials, coordinates and address parts.
 */
namespace Evvador
{
	public class UrlQueryStrings
	{
        /// <summary>
        /// These are static readonly rather than const, so other assemblies read the values at run
        /// time instead of copying them in.
        /// </summary>
        public static readonly string Username = "{username}";
        public static readonly string Password = "{password}";
        public static readonly string Latitude = "{lat}";
        public static readonly string Longitude = "{lon}";
        public static readonly string Keywords = "{keywords}";
        public static readonly string Zip = "{zip}";
        public static readonly string MaxResults = "{maxresults}";
        public static readonly string Message = "{message}";
        public static readonly string Street = "{street}";
        public static readonly string City = "{city}";
        public static readonly string State = "{state}";
	}
}
