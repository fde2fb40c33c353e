/*
 * Two clean-up passes tidy the wires in elmList, working on exact integer coordinates.
 * SplitWiresOverPosts cuts a wire wherever another element's post lies strictly inside it.
 * MergeColinearWires joins two in-line wires whose shared end touches nothing else. Each pass
 * repeats until a full sweep changes nothing, because every split or merge can create a new case.
 */
using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;

namespace Circuit
{
    public partial class CirSim
    {
        /// <summary>
        /// Splits every wire that runs across another element's post into two wires meeting at
        /// that post.
        /// </summary>
        private void SplitWiresOverPosts()
        {
            // The loop repeats until a whole sweep splits nothing. A wire crossing several posts
            // is cut once per sweep, and the new tail is checked on the next sweep because the
            // foreach runs over a snapshot.
            var split = true;
            while (split)
            {
                split = false;
                foreach (var wire in elmList.OfType<WireElm>().ToList())
                {
                    // Posts of every other element count, including other wires, and only the
                    // first match is used.
                    var post = elmList.Where(ce => ce != wire).SelectMany(ce => ce.Posts)
                        .FirstOrDefault(p => p != null && IsInside(wire, p));
                    if (post == null)
                        continue;
                    // The original wire is cut back to end at the post, and the new wire carries
                    // the rest with the same flags. For example, (592,48)-(592,144) over a post at
                    // (592,96) becomes (592,48)-(592,96) and (592,96)-(592,144).
                    var rest = new WireElm(this, post.X, post.Y, wire.X2, wire.Y2, wire.Flags, null);
                    wire.X2 = post.X;
                    wire.Y2 = post.Y;
                    wire.UpdatePoints();
                    InternalAddElement(rest);
                    split = true;
                }
            }
        }

        /// <summary>
        /// True when p lies on the wire between its ends, not at either end.
        /// </summary>
        static bool IsInside(CircuitElm wire, CircuitPoint p)
        {
            // Values are widened to long so the products below cannot overflow int.
            long dx = wire.X2 - wire.X, dy = wire.Y2 - wire.Y, px = p.X - wire.X, py = p.Y - wire.Y;
            // A non-zero cross product means p is off the wire's line.
            if (dx * py - dy * px != 0)
                return false;
            var along = dx * px + dy * py;
            // The dot product must lie strictly between 0 and the squared length, which excludes
            // both ends. For wire (0,0)-(10,0), p=(5,0) gives 50 < 100, so it is inside. p=(10,0)
            // gives 100, so it is not. A zero-length wire gives 0, so it never contains a point.
            return along > 0 && along < dx * dx + dy * dy;
        }

        /// <summary>
        /// Joins two wires in line that meet end to end at a point no other post touches.
        /// </summary>
        private void MergeColinearWires()
        {
            var merged = true;
            while (merged)
            {
                merged = false;
                // The map is rebuilt on every sweep, because a merge changes posts and removes b.
                var posts = new Dictionary<CircuitPoint, List<CircuitElm>>();
                foreach (var ce in elmList)
                {
                    foreach (var p in ce.Posts)
                    {
                        if (p == null)
                            continue;
                        if (!posts.TryGetValue(p, out var list))
                            posts[p] = list = new List<CircuitElm>();
                        list.Add(ce);
                    }
                }
                foreach (var pair in posts)
                {
                    // Merging needs exactly two elements at the point and both must be wires, so a
                    // third element or a non-wire blocks it. A wire with both posts at one point
                    // appears twice in the list as the same object, and the a == b check skips it.
                    if (pair.Value.Count != 2 || !(pair.Value[0] is WireElm a) || !(pair.Value[1] is WireElm b) || a == b)
                        continue;
                    var p = pair.Key;
                    var aFar = a.X == p.X && a.Y == p.Y ? new CircuitPoint(a.X2, a.Y2) : new CircuitPoint(a.X, a.Y);
                    var bFar = b.X == p.X && b.Y == p.Y ? new CircuitPoint(b.X2, b.Y2) : new CircuitPoint(b.X, b.Y);
                    // u runs from a's far end to p, and v runs from p to b's far end. A zero cross
                    // product means they are in line, and a positive dot product means they point
                    // the same way, so a wire that folds back on itself is left alone.
                    long ux = p.X - aFar.X, uy = p.Y - aFar.Y, vx = bFar.X - p.X, vy = bFar.Y - p.Y;
                    if (ux * vy - uy * vx != 0 || ux * vx + uy * vy <= 0)
                        continue;
                    // a is stretched over both spans, and b is taken off the scopes before it
                    // leaves elmList.
                    a.X = aFar.X;
                    a.Y = aFar.Y;
                    a.X2 = bFar.X;
                    a.Y2 = bFar.Y;
                    a.UpdatePoints();
                    RemoveFromScopes(b);
                    elmList.Remove(b);
                    merged = true;
                    // The loop stops here because the posts map is stale after b is removed, and
                    // the while loop then rebuilds it.
                    break;
                }
            }
        }
    }
}
