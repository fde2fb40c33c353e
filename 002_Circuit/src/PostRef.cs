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
        }
    }
}
