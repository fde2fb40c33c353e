/*
 * Plain record of one element's post joined to another element's post at a given point.
 */
namespace Circuit
{
    internal class SimpleConnection
    {
        public CircuitElm Element;
        public int Post;
        public CircuitElm OtherElement;
        public int OtherPost;
        public CircuitPoint Point;
    }
}
