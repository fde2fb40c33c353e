/*
 * Gathers what routing a wire through a circuit works against: bounding boxes of every non-wire
 * element and of any extra elements to avoid, the wire elements themselves, a set of every
 * element's points to keep off, and the circuit's extent in pixels. The start and end directions
 * are stored as given.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Circuit
{
    public class WireRouter
    {
        private int _initialDir;
        private int _finalDir;
        private Dictionary<CircuitPoint, bool> _avoidPosts;
        private Rectangle[] _avoidBoxes;
        private CircuitElm[] _wires;
        private Rectangle _circuitBounds;

        public WireRouter(CirSim circuit, IEnumerable<CircuitElm> avoidList, int initialDir, int finalDir)
        {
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
                    // A lookup set: a point's presence is the test, and a point shared by several
                    // elements is entered once.
                    _avoidPosts[p] = true;
                }
            }

            foreach (var elm in avoidList)
            {
                // Extra elements are added as boxes even when they are wires.
                boxList.Add(elm.BoundingBox);
            }

            _avoidBoxes = boxList.ToArray();
            _wires = wireList.ToArray();
            var gridSize = circuit.GridSize;
            // Min and max grid coordinates times the grid size; x from 0 to 4 and y from 0 to 2 at
            // size 8 give 0, 0, 40 by 24.
            _circuitBounds = new Rectangle(
                left * gridSize, top * gridSize, (right - left + 1) * gridSize, (bottom - top + 1) * gridSize);
        }
    }
}
