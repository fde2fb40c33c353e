using CrossGraphics;

namespace Circuit
{
    public partial class CirSim
    {
        /// <summary>
        /// The subcircuits this circuit can place.
        /// </summary>
        public SubcircuitRepo Subcircuits => _subcircuitRepo ??= new SubcircuitRepo();

        public int selectedSubcircuitNum => Subcircuits.selectedSubcircuitNum;

        /// <summary>
        /// A palette's template circuit asks for links to web pages; no element here offers one, so nothing changes.
        /// </summary>
        public void setWebpageLinks(bool on)
        {
        }

        /// <summary>
        /// A circuit shown without its run controls, such as the palette's template circuit.
        /// </summary>
        public bool HideControls { get; set; }

        /// <summary>
        /// The grid point nearest to v: with a grid of 16, 8 goes to 0 and 9 to 16.
        /// </summary>
        public int snapGrid(int v) => (v + gridRound) & gridMask;

        /// <summary>
        /// Fills the canvas with the theme's background when DrawBackground is set and, with
        /// ShowGrid, puts a dot on each grid point of the canvas.
        /// </summary>
        public void drawBackgroundAndGrid(IGraphics g)
        {
            var box = _canvasBoundingBox;
            if (DrawBackground)
            {
                g.SetColor((_theme ?? Theme.Current).Background);
                g.FillRect(box.X, box.Y, box.Width, box.Height);
            }
            if (!_showGrid || _gridSize < 2)
                return;
            g.SetColor(Color.Gray);
            for (var x = snapGrid(box.Left + _gridSize - 1); x < box.Right; x += _gridSize)
            {
                for (var y = snapGrid(box.Top + _gridSize - 1); y < box.Bottom; y += _gridSize)
                    g.FillRect(x, y, 1, 1);
            }
        }
    }
}
