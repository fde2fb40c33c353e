/*
 * An ordered list of post references from a starting post, with a stop post and shortcuts to the
 * first, second and last points.
 */
using System.Collections.Generic;
using System.Linq;

namespace Circuit
{
    public class ConnectionPath
    {
        public readonly List<PostRef> Nodes;
        public PostRef Stop;

        public ConnectionPath(PostRef n)
        {
            Nodes = new List<PostRef> {n};
        }

        public PostRef First => Nodes[0];

        public PostRef Last => Nodes[Nodes.Count - 1];

        public bool IsWirePath => Nodes.Any(x => x.Element.IsWire);

        public CircuitPoint FirstPoint => Nodes[0].Point;

        /// <summary>
        /// Needs at least two nodes; the constructor adds only the first.
        /// </summary>
        public CircuitPoint SecondPoint => Nodes[1].Point;

        public CircuitPoint LastPoint => Nodes[Nodes.Count - 1].Point;
    }
}
