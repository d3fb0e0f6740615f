/*
 * Holds the four numbers that identify a mobile cell (country, network, area and cell ID) and
 * offers a shared empty instance. Empty returns the single NullCellTowerInfo, which its static
 * constructor builds once with all four codes at zero. IsNull tells that instance apart from real
 * ones by its type rather than by its values.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public class CellTowerInfo : ICellTowerInfo
	{
        uint m_mobileCountryCode;
        public uint MobileCountryCode
        {
            get { return m_mobileCountryCode; }
            set { m_mobileCountryCode = value; }
        }

        uint m_mobileNetworkCode;
        public uint MobileNetworkCode
        {
            get { return m_mobileNetworkCode; }
            set { m_mobileNetworkCode = value; }
        }

        uint m_locationAreaCode;
        public uint LocationAreaCode
        {
            get { return m_locationAreaCode; }
            set { m_locationAreaCode = value; }
        }

        uint m_cellID;
        public uint CellID
        {
            get { return m_cellID; }
            set { m_cellID = value; }
        }

        public CellTowerInfo(uint mobileCountryCode, uint mobileNetworkCode, uint locationAreaCode, uint cellID)
		{
            m_mobileCountryCode = mobileCountryCode;
            m_mobileNetworkCode = mobileNetworkCode;
            m_locationAreaCode = locationAreaCode;
            m_cellID = cellID;
		}

        /// <summary>
        /// Compares all four codes by value, so two separate objects with the same codes are equal.
        /// A CellTowerInfo(0, 0, 0, 0) therefore equals Empty here, while its IsNull stays false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            CellTowerInfo cti = obj as CellTowerInfo;
            if (cti == null) return false;
            return (
                Equals(this.m_mobileCountryCode, cti.MobileCountryCode) &&
                Equals(this.m_mobileNetworkCode, cti.MobileNetworkCode) &&
                Equals(this.m_locationAreaCode, cti.LocationAreaCode) &&
                Equals(this.m_cellID, cti.CellID));
        }

        public static ICellTowerInfo Empty
        {
            get { return NullCellTowerInfo.Instance; }
        }

        public bool IsNull
        {
            get {
                if (this is NullCellTowerInfo)
                    return true;
                return false;
            }
        }
    }

    /// <summary>
    /// Subclass that serves as the empty value. Its private constructor means Instance is created
    /// only by the static constructor.
    /// </summary>
    class NullCellTowerInfo : CellTowerInfo
    {
        private static NullCellTowerInfo m_instance;
        public static ICellTowerInfo Instance
        {
            get { return m_instance; }
        }

        static NullCellTowerInfo()
        {
            m_instance = new NullCellTowerInfo();
        }

        private NullCellTowerInfo() : base(0, 0, 0, 0) { }
    }
}
