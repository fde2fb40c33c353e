using System.Collections;

namespace Circuit.Elements
{
    public partial class PhotoresistorElm
    {
        private partial class Graph
        {
            public int Count => Points.Length;

            public IEnumerator GetEnumerator() => Points.GetEnumerator();

            public double LightAt(int i) => Points[i].Y;

            /// <summary>
            /// Resistance at the light level on the line from point i to point i + 1, on log scales;
            /// below point 0 or past the last point the end resistance holds.
            /// </summary>
            public double ResistanceAt(int i, double light)
            {
                if (i + 1 >= Points.Length || light >= Points[i + 1].Y)
                    return Points[Points.Length - 1].X;
                if (light <= Points[i].Y)
                    return Points[i].X;
                double f = (System.Math.Log(light) - System.Math.Log(Points[i].Y)) / (System.Math.Log(Points[i + 1].Y) - System.Math.Log(Points[i].Y));
                return System.Math.Exp(System.Math.Log(Points[i].X) + f * (System.Math.Log(Points[i + 1].X) - System.Math.Log(Points[i].X)));
            }
        }
    }
}
