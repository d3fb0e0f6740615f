namespace Evvador
{
    /// <summary>
    /// User to indicate the the unit of measure when calculating distances
    /// </summary>
    /// <remarks>
    /// This is implemented as an enum instead of a static class to allow 
    /// code calling this to be simple: DistanceUnits.Kilometers - notice how 
    /// I don't have to type 'new' to instantiate it. An enum is limited, but
    /// for our needs it is sufficient.
    /// </remarks>
    public enum DistanceUnits
    {
        /// <summary>
        /// Values run from 0 in declaration order. Reordering changes any stored or compared
        /// numbers.
        /// </summary>
        StatuteMiles,
        NauticalMiles,
        Kilometers,
        Meters
    }
}
