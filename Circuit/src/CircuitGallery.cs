namespace Circuit
{
    /// <summary>
    /// Holds the server base address used for gallery requests.
    /// </summary>
    public class CircuitGallery
    {
        // use my computer for debugging
        private const string Server = "http://127.0.0.1:8080";

    }
}
