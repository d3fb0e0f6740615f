/*
 * Item drawing states whose nonzero values are each a distinct single bit.
 */
namespace Evvador.WindowsMobile.Controls
{
    public enum DrawItemState
    {
        None = 0,
        Selected = 1,
        Disabled = 4,
        Focus = 0x10
    }
}
