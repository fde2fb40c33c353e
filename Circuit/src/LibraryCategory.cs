namespace Circuit
{
    /// <summary>
    /// The palette's categories of element templates.
    /// </summary>
    public enum LibraryCategory
    {
        Basic,
        Analog,
        Silicon,
        Digital,
    }
}
