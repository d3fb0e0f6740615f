/*
 * Delegate type for events that pass a sender and WebServiceEventArgs.
 */
using Evvador.Interfaces;

namespace Evvador
{
    public delegate void WebServiceEventHandler(object sender, WebServiceEventArgs e);
}
