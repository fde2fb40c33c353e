/*
 * Collects, from a circuit, what a grid route search between two posts works against: the bounding
 * boxes of every non-wire element plus any extra elements to avoid, every wire element, a set of
 * all element points to keep off, and the circuit's extent scaled by the grid size. The nested
 * node record keeps a point's cost so far, an estimate, their sum, a back link and closed, open
 * and goal flags, and the comparer orders such records by that sum. The start and end directions
 * are stored as given, and the per-point node cache starts empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Circuit
{
    public class Astar
    {
        private CircuitElm[] _wires;
        private Rectangle[] _avoidBoxes;
        private Rectangle _circuitBounds;
        private int _initialDir;
        private int _finalDir;
        /// <summary>
        /// A lookup set: every point of every element maps to true, so a point's presence alone is
        /// the test.
        /// </summary>
        private Dictionary<CircuitPoint, bool> _avoidPosts;
        /// <summary>
        /// One record per grid point, so a point reached twice reuses the same scores and flags.
        /// </summary>
        private Dictionary<CircuitPoint, AstarNode> _nodeCache;

        private class NodeComparer : IComparer<AstarNode>
        {
            public int Compare(AstarNode a, AstarNode b)
            {
                // Ascending order, so the record with the smallest total score sorts first.
                return a.FScore.CompareTo(b.FScore);
            }
        }

        private class AstarNode
        {
            public CircuitPoint Value;
            public double GScore;
            public double HScore;
            public double FScore;
            public AstarNode CameFrom;
            public bool IsClosed;
            public bool IsOpen;
            public bool IsGoal;
        }

        private class Openset
        {
            private List<AstarNode> _nodes;

            public Openset()
            {
                _nodes = new List<AstarNode>();
            }

            public void Add(AstarNode node)
            {
                // A record already flagged open is not added a second time; Add itself leaves the
                // flag as it is.
                if (node.IsOpen)
                    return;
                _nodes.Add(node);
            }

            public int Count => _nodes.Count;
        }

        private int _gridSize;
        private readonly double _changeInDirectionPenalty;

        public Astar(CirSim circuit, IEnumerable<CircuitElm> avoidList, int initialDir, int finalDir)
        {
            _changeInDirectionPenalty = 1.5;

            _initialDir = initialDir;
            _finalDir = finalDir;
            var top = int.MaxValue;
            var bottom = int.MinValue;
            var left = int.MaxValue;
            var right = int.MinValue;

            _avoidPosts = new Dictionary<CircuitPoint, bool>();
            var boxList = new List<Rectangle>();
            var wireList = new List<CircuitElm>();
            foreach (var elm in circuit.Elms)
            {
                if (elm.IsWire)
                {
                    wireList.Add(elm);
                }
                else
                {
                    boxList.Add(elm.BoundingBox);
                }

                if (elm.x < left)
                    left = elm.x;
                if (elm.x2 < left)
                    left = elm.x2;

                if (elm.x > right)
                    right = elm.x;
                if (elm.x2 > right)
                    right = elm.x2;

                if (elm.y < top)
                    top = elm.y;
                if (elm.y2 < top)
                    top = elm.y2;

                if (elm.y > bottom)
                    bottom = elm.y;
                if (elm.y2 > bottom)
                    bottom = elm.y2;

                foreach (var p in elm.Points)
                {
                    _avoidPosts[p] = true;
                }
            }

            foreach (var elm in avoidList)
            {
                boxList.Add(elm.BoundingBox);
            }

            _avoidBoxes = boxList.ToArray();
            _gridSize = circuit.GridSize;
            // Bounds stay in grid units during the loop and are scaled here; spans from x 2 to 10
            // and y 1 to 5 with grid size 16 give a rectangle at (32, 16), 144 by 80, the +1
            // counting both end cells.
            _circuitBounds = new Rectangle(
                left * _gridSize, top * _gridSize,
                (right - left + 1) * _gridSize,
                (bottom - top + 1) * _gridSize);
            _wires = wireList.ToArray();

            _nodeCache = new Dictionary<CircuitPoint, AstarNode>();
        }
    }
}
