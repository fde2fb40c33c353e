namespace Circuit
{
    /// <summary>
    /// Something whose values the element editor changes; it is told of each change.
    /// </summary>
    public interface IEditable
    {
        void MarkChanged();
    }
}
