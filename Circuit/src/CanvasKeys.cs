namespace Circuit
{
    /// <summary>
    /// Modifier keys held during a touch on the canvas.
    /// </summary>
    [System.Flags]
    public enum CanvasKeys
    {
    }
}
