using System.ComponentModel;
using System.Drawing;
using CrossGraphics;

namespace Circuit
{
    /// <summary>
    /// Something drawn on the canvas at a position that takes touches: a scope, the multimeter.
    /// </summary>
    public abstract class CanvasContent : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Point Position { get; set; }

        public abstract void Draw(IGraphics g);

        public abstract void TouchesBegan(CanvasTouch[] touches, CanvasKeys keys);

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
