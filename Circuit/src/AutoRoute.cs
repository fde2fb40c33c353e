/*
 * Holds one route: a connection path, the point it starts from and, unless built with the
 * two-argument constructor, the point it ends at, plus start and end directions and display
 * settings set from outside. Length adds up the straight distances between the path's nodes and
 * extends them at both ends to the pair of end-point neighbours that lie closest to each other.
 */
using System.Collections.Generic;
using System.IO;

namespace Circuit
{
    public class AutoRoute
    {
        public ConnectionPath Path;
        public CircuitPoint FromPoint;
        public CircuitPoint ToPoint;
        public int InitialDir;
        public int FinalDir;
        public List<ScopeTrack> PreserveScopeRefs;
        public string PreserveName;
        public bool PreserveShowsCurrent;
        public bool PreserveShowsVoltage;
        public bool PreservePolarityReversed;

        public AutoRoute(ConnectionPath path, CircuitPoint fromPoint, CircuitPoint toPoint)
        {
            Path = path;
            FromPoint = fromPoint;
            ToPoint = toPoint;
        }

        public AutoRoute(ConnectionPath path, CircuitPoint fromPoint)
        {
            Path = path;
            FromPoint = fromPoint;
            // Routes built without an end keep a null end point.
            ToPoint = null;
        }

        public void MoveFromPoint(int dx, int dy)
        {
            // FromPoint is changed in place, so any other holder of the same point object sees the
            // move too.
            FromPoint.X += dx;
            FromPoint.Y += dy;
        }

        public double Length
        {
            get
            {
                double len = 0.0;
                var first = Path.First;
                var last = Path.Last;

                var firstPoint = first.Point;
                var lastPoint = last.Point;
                CircuitPoint bestFirst = null, bestLast = null;
                var minDist = double.MaxValue;
                // Both end points need at least one neighbour; otherwise bestFirst and bestLast stay
                // null.
                for (var i = 0; i != firstPoint.Neighbors.Count; i++)
                {
                    var firstNeighbor = firstPoint.Neighbors[i];
                    for (var j = 0; j != lastPoint.Neighbors.Count; j++)
                    {
                        var lastNeighbor = lastPoint.Neighbors[j];
                        // The pair is chosen by its distance to each other, not to the ends; the
                        // strict less-than keeps the first pair found on a tie.
                        var dist = firstNeighbor.Distance(lastNeighbor);
                        if (!(dist < minDist)) continue;
                        minDist = dist;
                        bestFirst = firstNeighbor;
                        bestLast = lastNeighbor;
                    }
                }

                for (var i = 1; i < Path.Nodes.Count; i++)
                {
                    len += Path.Nodes[i - 1].Point.Distance(Path.Nodes[i].Point);
                }

                // Nodes at (0,0) and (3,4) give 5, and best neighbours 1 and 2 away from the two
                // ends make the length 8.
                len += bestFirst.Distance(first.Point);
                len += bestLast.Distance(last.Point);
                return len;
            }
        }
    }
}
