using System.Collections.Generic;

namespace Circuit {
    /// <summary>
    /// A point where element posts meet; links say which post of which element.
    /// </summary>
    public class CircuitNode {
        public readonly List<CircuitNodeLink> links = new List<CircuitNodeLink>();
        public bool @internal;
        public int X, Y;
    }

    public class CircuitNodeLink {
        public int num;
        public CircuitElm elm;
    }

    public class CircuitNodeList : List<CircuitNode> {
    }
}
