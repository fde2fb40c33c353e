namespace Circuit
{
    /// <summary>
    /// What the palette tells of an element beside its name: its whole description.
    /// </summary>
    public class ElementInfo
    {
        readonly string _text;

        public ElementInfo(string text)
        {
            _text = text;
        }

        public string text() => _text;
    }

    public abstract partial class CircuitElm
    {
        public ElementInfo ElementInfo => new ElementInfo(DescriptionText);
    }
}
