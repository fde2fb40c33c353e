using CrossGraphics;

namespace Circuit
{
    /// <summary>
    /// One trace of a scope: a value of an element (its info line Index), sampled once per time
    /// step into LabeledValues.
    /// </summary>
    public class ScopeTrack
    {
        static readonly Color[] Colors =
        {
            new Color(0.0f, 0.6f, 0.0f), new Color(0.9f, 0.9f, 0.0f), new Color(0.0f, 0.5f, 1.0f),
            new Color(1.0f, 0.5f, 0.0f), new Color(0.8f, 0.0f, 0.8f), new Color(1.0f, 0.2f, 0.2f),
        };

        public ScopeTrack(CircuitElm element, int index, ScopeTrackRetentionPolicy retentionPolicy, int colorNum, int nowIndex)
        {
            Element = element;
            Index = index;
            RetentionPolicy = retentionPolicy;
            Color = Colors[colorNum % Colors.Length];
            LabeledValues = new TrackValues { NowIndex = nowIndex };
        }

        public CircuitElm Element { get; }

        /// <summary>
        /// The element's info line this track follows.
        /// </summary>
        public int Index { get; }

        public ScopeTrackRetentionPolicy RetentionPolicy { get; }

        public Color Color { get; }

        public TrackValues LabeledValues { get; set; }

        /// <summary>
        /// Position of the track in its scope at the last iteration.
        /// </summary>
        public int TrackNum { get; private set; }

        public double LastValue { get; private set; }

        /// <summary>
        /// The info line's label, the text before " =" ("I" for "I = 5 mA"), or the whole line.
        /// </summary>
        public string Label
        {
            get
            {
                var line = InfoLine;
                var eq = line.IndexOf('=');
                return eq > 0 ? line.Substring(0, eq).Trim() : line;
            }
        }

        /// <summary>
        /// The info line as the element writes it now.
        /// </summary>
        public string InfoLine
        {
            get
            {
                var infos = new string[CircuitElm.InfoCount];
                Element?.getInfo(infos);
                return Index < infos.Length ? infos[Index] ?? "" : "";
            }
        }

        public void StartIteration(int trackNum)
        {
            TrackNum = trackNum;
            LastValue = Element == null ? double.NaN : Element.GetScopeValue(Index);
            LabeledValues.Add(LastValue);
        }
    }
}
