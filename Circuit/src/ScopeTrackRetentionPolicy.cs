namespace Circuit
{
    /// <summary>
    /// How long a scope keeps a track: a transient one follows the current selection, a retained
    /// one stays until the user removes it.
    /// </summary>
    public enum ScopeTrackRetentionPolicy
    {
        Transient,
        Retained,
    }
}
