namespace Circuit
{
    /// <summary>
    /// The subcircuits a circuit can place, and which one is selected for placing.
    /// </summary>
    public class SubcircuitRepo
    {
        public int selectedSubcircuitNum;
    }
}
