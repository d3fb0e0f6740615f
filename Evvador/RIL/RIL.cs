using Evvador.Interfaces;

namespace Evvador.RIL
{
    /// <summary>
    /// The phone's radio interface layer: the cell the phone is served by now.
    /// </summary>
    public static class RIL
    {
        /// <summary>
        /// CellTowerInfo.Empty when the radio reports no serving cell.
        /// </summary>
        public static ICellTowerInfo GetCellTowerInfo()
        {
            uint country, network, area, cellId;
            if (!Phone.Radio.GetServingCell(out country, out network, out area, out cellId))
                return CellTowerInfo.Empty;
            return new CellTowerInfo(country, network, area, cellId);
        }
    }
}
