/*
 * Filter criteria for geotag searches, where NameStartsWith defaults to an empty string, not null.
 */
using Evvador.Interfaces;

namespace Evvador
{
	public class GeoTagFinder
	{
		private string m_nameStartsWith = string.Empty;
		public string NameStartsWith
		{
			get { return m_nameStartsWith; }
			set { m_nameStartsWith = value; }
		}
	}
}
