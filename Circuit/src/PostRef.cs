using System.Linq;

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
            // The way from the post into the element, toward the middle of its posts: 0 right,
            // 1 down, 2 left, 3 up.
            var posts = elm.Posts;
            var dx = posts.Sum(p => p.X) - Point.X * posts.Length;
            var dy = posts.Sum(p => p.Y) - Point.Y * posts.Length;
            Direction = System.Math.Abs(dx) >= System.Math.Abs(dy) ? (dx >= 0 ? 0 : 2) : (dy >= 0 ? 1 : 3);
        }
    }
}
