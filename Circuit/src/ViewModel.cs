using System.Collections.Generic;
using System.ComponentModel;
using MonoTouch.UIKit;

namespace Circuit
{
    /// <summary>
    /// Base of the lib's view models: tells its view which properties changed.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The controller showing this model, if any; layout requests go to its view.
        /// </summary>
        public UIViewController ViewController { get; set; }

        protected void Invalidate(IEnumerable<string> propertyNames)
        {
            foreach (var name in propertyNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
