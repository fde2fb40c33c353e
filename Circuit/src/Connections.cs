/*
 * Groups every path leading out from one starting post; it counts as a wire node once any path
 * passes through a wire element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Circuit
{
    public class Connections
    {
        public readonly PostRef Start;
        public readonly List<ConnectionPath> Paths;

        public Connections(PostRef start)
        {
            Start = start;
            Paths = new List<ConnectionPath>();
        }

        public bool IsWireNode => Paths.Any(x => x.IsWirePath);
    }
}
