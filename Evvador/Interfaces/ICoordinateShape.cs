namespace Evvador.Interfaces
{
    /// <summary>
    /// Marker for the shapes an ISpatialEntity can take (point, line, rectangle, circle).
    /// </summary>
    public interface ICoordinateShape
    {
    }

    /// <summary>
    /// Marks the commands that ask about the map's view, so a map change can run them at once.
    /// </summary>
    public interface IMapAwareWebServiceCommand
    {
    }

    public delegate bool EventFinder(IEventEntity entity);
}
