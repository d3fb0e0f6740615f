/*
 * An event argument type that adds no data to EventArgs.
 */
namespace Evvador.Interfaces
{
    using System;

    public class FixEventArgs : System.EventArgs
    {
        public FixEventArgs()
        {
        }
    }
}
