/*
 * Delegate signature for item-drawing handlers taking a sender and DrawItemEventArgs.
 */
using System.Windows.Forms;

namespace Evvador.WindowsMobile.Controls
{
    public delegate void DrawItemEventHandler(object sender, DrawItemEventArgs e);
}
