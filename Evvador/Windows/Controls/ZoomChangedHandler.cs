using System;

namespace Evvador.Windows.Controls
{
    /// <summary>
    /// type of event handler for when map zoom changes
    /// </summary>
    /// <param name="sender">Object causing the event to fire</param>
    /// <param name="e">Arguments object</param>
    public delegate void ZoomChangedHandler(object sender, ZoomChangedEventArgs e);
}
