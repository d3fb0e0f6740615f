namespace Evvador.Interfaces
{
    using System;
    using System.IO;

    /// <summary>
    /// Used to signal completion of asynchronous HTTP calls
    /// </summary>
    public delegate void CompleteDelegate(Stream stream);

    /// <summary>
    /// Used to signal exceptions from asynchronous HTTP calls
    /// </summary>
    public delegate void ExceptionDelegate(Exception ex);
    
    /// <summary>
    /// Takes no sender and no event data, unlike ConfigEventHandler.
    /// </summary>
    public delegate void ConfigChangedHandler();

    public delegate void MapChangedEventHandler(object sender, MapChangedEventArgs e);
    
    /// <summary>
    /// Has one member only, which is why MapChangedEventArgs.Target is always MapInfo.
    /// </summary>
    public enum MapChangedItem
    {
        MapInfo
    }
}
