namespace Circuit
{
    /// <summary>
    /// Names one post of an element by its index.
    /// </summary>
    public class PostRef
    {
        public readonly CircuitElm Element;
        public readonly int Post;
        public readonly CircuitPoint Point;
        public readonly int Direction;

        public PostRef(CircuitElm elm, int post)
        {
            Element = elm;
            Post = post;
            Point = elm.GetPost(post);
            // The way from the post into the element, toward the middle of its box: 0 right,
            // 1 down, 2 left, 3 up.
            var box = elm.BoundingBox;
            var dx = box.X + box.Width / 2 - Point.X;
            var dy = box.Y + box.Height / 2 - Point.Y;
            Direction = System.Math.Abs(dx) >= System.Math.Abs(dy) ? (dx >= 0 ? 0 : 2) : (dy >= 0 ? 1 : 3);
        }
    }
}
