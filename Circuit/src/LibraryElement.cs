/*
 * Wraps one element shown in a parts library, with its category, a display name taken from its
 * description, that name upper-cased, and a settable key equivalent. Only the key equivalent can
 * change after construction.
 */
using System;
using CrossGraphics;

namespace Circuit
{
    public class LibraryElement
    {
        private CircuitElm _element;
        private LibraryCategory _category;
        private string _name;
        private string _upperName;
        private string _keyEquivalent;

        public LibraryElement(CircuitElm elm, LibraryCategory category)
        {
            Element = elm;
            Category = category;
            // The name is the description up to its first colon: "relay: can be SPST..." gives "relay".
            Name = elm.DescriptionText.Split(':')[0];
            // A description with no colon keeps its whole text as the name; the upper-case copy is
            // made once here, which stays right since Name cannot be set from outside.
            UpperName = Name.ToUpper();
        }

        public CircuitElm Element
        {
            get => _element;
            private set => _element = value;
        }

        public LibraryCategory Category
        {
            get => _category;
            private set => _category = value;
        }

        public string Name
        {
            get => _name;
            private set => _name = value;
        }

        public string UpperName
        {
            get => _upperName;
            private set => _upperName = value;
        }

        public string KeyEquivalent
        {
            get => _keyEquivalent;
            set => _keyEquivalent = value;
        }
    }
}
