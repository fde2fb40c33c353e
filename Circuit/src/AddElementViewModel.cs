/*
 * Builds the element picker's list. The constructor makes a template circuit, then registers
 * template elements by category, some only when the matching platform feature is supported.
 * FindElements narrows them to the chosen category and search text. The filter and search setters
 * each rerun FindElements and then invalidate Elements, so views reload the list. FindElements
 * also rebuilds the template circuit when the stored subcircuit number no longer matches the
 * circuit's, and it points CircuitElm at that circuit before any element is queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;
using CrossGraphics;

namespace Circuit
{
    public class AddElementViewModel : ViewModel
    {
        /// <summary>
        /// Only elements of exactly this category pass FindElements; it starts at the enum's
        /// default value until a filter is turned on.
        /// </summary>
        private LibraryCategory filterCategory;
        private readonly List<LibraryElement> allElements;
        private List<LibraryElement> elements;
        private CirSim _circuit;
        private int _flags;
        private string searchText;
        private int _extraWidth;
        /// <summary>
        /// Subcircuit number recorded by the last FindElements, compared on the next call to decide
        /// whether the template circuit has to be rebuilt.
        /// </summary>
        private int _subcircuitNum;

        public AddElementViewModel(Theme theme = null, bool supportsSubsystems = true, bool supportsAccelerometer = true,
            bool supportsArduino = false,
            bool supportsAudioRecording = true,
            bool supportsAudioPlayback = true)
        {
            // The list has to exist before AddElement runs; the first FindElements filters it
            // while still empty, and is called only to create the circuit.
            allElements = new List<LibraryElement>();
            // Makes the template circuit first, so the templates belong to it.
            FindElements();
            // The theme lands on the circuit the first FindElements just created; a null theme
            // leaves that circuit's own.
            if (theme != null)
                _circuit.Theme = theme;

            AddElement(new WireElm(), LibraryCategory.Basic);
            AddElement(new ResistorElm(), LibraryCategory.Basic);
            AddElement(new SwitchElm(), LibraryCategory.Basic);
            AddElement(new Switch2Elm(), LibraryCategory.Basic);
            AddElement(new DcVoltageElm(), LibraryCategory.Basic);
            AddElement(new RailElm(), LibraryCategory.Basic);
            AddElement(new ProbeElm(), LibraryCategory.Basic);

            AddElement(new PhotoresistorElm(), LibraryCategory.Analog);
            AddElement(new ThermistorElm(), LibraryCategory.Analog);
            AddElement(new TransLineElm(), LibraryCategory.Analog);
            AddElement(new RelayElm(), LibraryCategory.Analog);
            AddElement(new DCMotorElm(), LibraryCategory.Analog);
            // Optional elements are left out of allElements entirely, so no search or filter can
            // ever show them.
            if (supportsAudioPlayback)
                AddElement(new SpeakerElm(), LibraryCategory.Analog);
            if (supportsAudioRecording)
                AddElement(new MicrophoneElm(), LibraryCategory.Analog);
            if (supportsAccelerometer)
                AddElement(new AccelerometerElm(), LibraryCategory.Analog);

            AddElement(new DiodeElm(), LibraryCategory.Silicon);
            AddElement(new ZenerElm(), LibraryCategory.Silicon);
            AddElement(new IC78xxElm(), LibraryCategory.Silicon);

            AddElement(new OrGateElm(), LibraryCategory.Digital);
            AddElement(new XorGateElm(), LibraryCategory.Digital);
            AddElement(new IC7400Elm(), LibraryCategory.Digital);
            AddElement(new JKFlipFlopElm(), LibraryCategory.Digital);
            AddElement(new BcdToSevenSegElm(), LibraryCategory.Digital);
            AddElement(new SevenSegElm(), LibraryCategory.Digital);
            // Runs again now that allElements is filled, producing the initial filtered list for
            // the default category.
            FindElements();
        }

        public const int MinWidth = 320;

        /// <summary>
        /// Turning a category's filter on shows that category.
        /// </summary>
        private void FilterToggle(bool on, LibraryCategory category)
        {
            // Turning a filter off does nothing, and re-selecting the current category is skipped,
            // so exactly one category stays active until another is turned on.
            if (!on || category == filterCategory)
                return;
            filterCategory = category;
            FindElements();
            Invalidate([nameof(Elements)]);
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
                // The new text is stored before FindElements, which reads searchText.
                searchText = value;
                FindElements();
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

            // A missing circuit, whether on the first call or just discarded, is created with
            // webpage links on and controls hidden.
            if (_circuit == null)
            {
                _circuit = new CirSim();
                _circuit.setWebpageLinks(true);
                _circuit.HideControls = true;
            }

            // Recorded after any rebuild, so the next call compares against the circuit now in
            // use.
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

        /// <summary>
        /// No caller here passes keyEquiv, so every entry's KeyEquivalent stays null.
        /// </summary>
        private void AddElement(CircuitElm e, LibraryCategory category, string keyEquiv = null)
        {
            // FindElements keeps this order, so the list shows elements in the order they were
            // added, grouped only by the category filter.
            allElements.Add(new LibraryElement(e, category) {KeyEquivalent = keyEquiv});
        }
    }
}
