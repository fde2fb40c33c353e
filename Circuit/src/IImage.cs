namespace Circuit
{
    /// <summary>
    /// A background image drawn behind the circuit.
    /// </summary>
    public interface IImage
    {
    }
}
