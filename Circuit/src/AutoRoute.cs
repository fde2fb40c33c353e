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
            ToPoint = null;
        }

        /// <summary>
        /// Shifts FromPoint in place, so anything else holding that same point sees it move.
        /// </summary>
        public void MoveFromPoint(int dx, int dy)
        {
            FromPoint.X += dx;
            FromPoint.Y += dy;
        }

        /// <summary>
        /// Estimate: the closest pair of neighbours around the two end points, plus the segments
        /// between nodes, plus each end to its chosen neighbour.
        /// </summary>
        public double Length
        {
            get
            {
                double len = 0.0;
                var n = Path.First;
                var m = Path.Last;

                var n1 = n.Point;
                var m1 = m.Point;
                CircuitPoint best1 = null, best2 = null;
                var minDist = double.MaxValue;
                // Both end points need at least one neighbour; otherwise best1 and best2 stay
                // null.
                for (var i = 0; i != n1.Neighbors.Count; i++)
                {
                    var n2 = n1.Neighbors[i];
                    for (var j = 0; j != m1.Neighbors.Count; j++)
                    {
                        var m2 = m1.Neighbors[j];
                        var dist = n2.Distance(m2);
                        // Strict comparison keeps the first pair found when distances tie.
                        if (!(dist < minDist)) continue;
                        minDist = dist;
                        best1 = n2;
                        best2 = m2;
                    }
                }

                for (var i = 1; i < Path.Nodes.Count; i++)
                {
                    len += Path.Nodes[i - 1].Point.Distance(Path.Nodes[i].Point);
                }

                len += best1.Distance(n.Point);
                len += best2.Distance(m.Point);
                return len;
            }
        }
    }
}
