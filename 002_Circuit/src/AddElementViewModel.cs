using System;
using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;
using CrossGraphics;

namespace Circuit
{
    public class AddElementViewModel : ViewModel
    {
        private LibraryCategory filterCategory;
        private readonly List<LibraryElement> allElements;
        private List<LibraryElement> elements;
        private CirSim _circuit;
        private int _flags;
        private string searchText;
        private int _extraWidth;
        private int _subcircuitNum;

        public AddElementViewModel(Theme theme = null, bool supportsSubsystems = true, bool supportsAccelerometer = true,
            bool supportsArduino = false,
            bool supportsAudioRecording = true,
            bool supportsAudioPlayback = true)
        {

        }

        public IEnumerable<LibraryElement> Elements => elements;

        public CirSim TemplateCircuit => _circuit;

        public int DesiredWidth => MinWidth + _extraWidth;

        /// <summary>
        /// Setting the same text is ignored, so the list is not invalidated again.
        /// </summary>
        public string SearchText
        {
            set
            {
                if (value == searchText)
                    return;
                searchText = value;
                Invalidate([nameof(Elements)]);
            }
        }

        public bool FilterBasic
        {
            set => FilterToggle(value, LibraryCategory.Basic);
        }

        public bool FilterAnalog
        {
            set => FilterToggle(value, LibraryCategory.Analog);
        }

        public bool FilterSilicon
        {
            set => FilterToggle(value, LibraryCategory.Silicon);
        }

        public bool FilterDigital
        {
            set => FilterToggle(value, LibraryCategory.Digital);
        }

        private void FindElements()
        {
            // A template circuit made for another subcircuit selection is discarded and rebuilt.
            if ((_circuit != null) && (_subcircuitNum != _circuit.selectedSubcircuitNum))
            {
                _circuit = null;
            }

            if (_circuit == null)
            {
                _circuit = new CirSim();
                _circuit.setWebpageLinks(true);
                _circuit.HideControls = true;
            }

            _subcircuitNum = _circuit.Subcircuits.selectedSubcircuitNum;
            // Points CircuitElm at the template circuit before elements are queried.
            CircuitElm.SetCircuit(_circuit);

            // Filter by the one category, then by text: empty or "<Recent>" keeps all; otherwise
            // match the upper-case name, or " " plus the text within the info text, so info
            // matches only after a space.
            elements = allElements.Where(x =>
                x.Category == filterCategory &&
                ((string.IsNullOrEmpty(searchText) || searchText == "<Recent>") ||
                 x.UpperName.Contains(searchText.ToUpper()) ||
                 (x.Element.ElementInfo?.text().ToUpper().Contains(" " + searchText.ToUpper()) ?? false)
                )).ToList();
            // Layout has to run on the main thread; nothing happens without a ViewController.
            ViewController?.InvokeOnMainThread(() =>
                ViewController.View.SetNeedsLayout()
            );
        }

        private void AddElement(CircuitElm e, LibraryCategory category, string keyEquiv = null)
        {
            allElements.Add(new LibraryElement(e, category) {KeyEquivalent = keyEquiv});
        }
    }
}
