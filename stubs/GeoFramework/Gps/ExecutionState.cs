// Stand-in for the GeoFramework GPS library: the interpreter's run state. The member name
// Uninitilized is spelled as Evvador's code spells it.
namespace GeoFramework.Gps
{
    public enum ExecutionState
    {
        /// <summary>Never started.</summary>
        Uninitilized,
        /// <summary>Started once, not reading now.</summary>
        Stopped,
        /// <summary>Reading its BaseStream; the stream cannot be replaced until Stop.</summary>
        Locked
    }
}
