/*
 * Configuration record for a map tile source. It holds an id, a name, a URL, a tile size, and type
 * and assembly strings, all set through one constructor and changeable through properties.
 */
using System;
using Evvador.Interfaces;

namespace Evvador
{
	public class MappingProvider : IMappingProvider
	{
		/// <summary>
		/// These two have no initializer, unlike the other strings, but the constructor assigns
		/// them along with every other field.
		/// </summary>
		string m_type;
		string m_assembly;

		#region IMappingProvider Members

		public string Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public string Assembly
		{
			get { return m_assembly; }
			set { m_assembly = value; }
		}

		public string ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int TileSize
		{
			get { return m_tileSize; }
			set { m_tileSize = value; }
		}

		public string Url
		{
			get { return m_url; }
			set { m_url = value; }
		}
		#endregion

		private string m_id = string.Empty;
		private string m_name = string.Empty;
		private string m_url = string.Empty;
		/// <summary>
		/// The 256 default is always overwritten, because the only constructor assigns tileSize.
		/// </summary>
		private int m_tileSize = 256;

		#region ctor
		public MappingProvider(string id, string name, string url, string type, string assembly, int tileSize)
		{
            m_id = id;
			m_name = name;
			m_url = url;
			m_type = type;
			m_assembly = assembly;
			m_tileSize = tileSize;
		}

		#endregion
	}
}
