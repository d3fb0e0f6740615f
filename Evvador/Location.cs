using System;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// A coordinate observed at a date. GpsLocation and CellTowerLocation tell where it came from.
    /// </summary>
    public class Location : ILocation
    {
        private ICoordinate m_coordinate;
        private DateTime m_date;

        public Location(ICoordinate coordinate, DateTime date)
        {
            m_coordinate = coordinate;
            m_date = date;
        }

        public static ILocation Empty
        {
            get { return NullLocation.Instance; }
        }

        public ICoordinate Coordinate
        {
            get { return m_coordinate; }
            set { m_coordinate = value; }
        }

        public DateTime Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        public bool IsNull
        {
            get { return this is NullLocation; }
        }

        private class NullLocation : Location
        {
            public static readonly ILocation Instance = new NullLocation();

            private NullLocation() : base(Evvador.Coordinate.Empty, DateTime.MinValue)
            {
            }
        }
    }

    public class GpsLocation : Location
    {
        public GpsLocation(double latitude, double longitude, DateTime date)
            : base(new Coordinate(latitude, longitude), date)
        {
        }

        public GpsLocation(ICoordinate coordinate, DateTime date)
            : base(coordinate, date)
        {
        }
    }

    public class CellTowerLocation : Location
    {
        private ICellTowerInfo m_cellTowerInfo;

        public CellTowerLocation(ICoordinate coordinate, ICellTowerInfo cellTowerInfo, DateTime date)
            : base(coordinate, date)
        {
            m_cellTowerInfo = cellTowerInfo;
        }

        public ICellTowerInfo CellTowerInfo
        {
            get { return m_cellTowerInfo; }
        }
    }
}
