/*
 * Mutable geotag record that serves both as IGeoTag data (id, position, title, text, expiry) and
 * as an IOverlay carrying a marker.
 */
using System;
using Evvador.Interfaces;

namespace Evvador.Core
{
	public class GeoTag:IGeoTag, IOverlay
	{
		string m_id;
		ICoordinate m_coordinate;
		string m_title;
		string m_text;
		/// <summary>
		/// Expires stays DateTime.MinValue until a caller sets it.
		/// </summary>
		DateTime m_expires;

		/// <summary>
		/// Marker stays null until a caller assigns it, because nothing in this class creates one.
		/// </summary>
		IMarker m_marker;

		#region IGeoTag Members

		public string ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public ICoordinate Coordinate
		{
			get { return m_coordinate; }
			set { m_coordinate = value; }
		}

		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public DateTime Expires
		{
			get { return m_expires; }
			set { m_expires = value; }
		}

		#endregion

		#region IOverlay Members

		public IMarker Marker
		{
			get { return m_marker; }
			set { m_marker = value; }
		}

		#endregion
	}
}
