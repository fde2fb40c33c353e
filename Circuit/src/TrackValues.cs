/*
 * A fixed ring of 2048 values: Add overwrites the slot at NowIndex and moves it on, wrapping from
 * 2047 to 0, so once full it points at the oldest value.
 */
namespace Circuit
{
    public class TrackValues
    {
        public const int Capacity = 2048;

        private double[] _values = new double[Capacity];
        private int _next;

        public void Add(double val)
        {
            _values[_next] = val;
            _next =(_next + 1) & (Capacity - 1);
        }

        public int NowIndex { set => _next = value & (Capacity - 1); get => _next; }

        public double this[int index] => _values[index];
    }
}
