namespace Evvador
{
    /// <summary>
    /// User to tell ConfigManager how to perform the update.
    /// </summary>
    public enum ConfigUpdateType
    {
        /// <summary>
        /// Underlying values follow declaration order: Add 0, Update 1, Delete 2.
        /// </summary>
        Add,
        Update,
        Delete
    }

}
