/*
 * Holds the ordered rows of one dialog section and attaches each row to itself as it is added. It
 * also supplies the width and value font that rows lay out with. Rows come either ready-made or
 * from an EditInfo, through MultimeterEdit.RowFor.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Circuit;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using CircuitLib;

namespace Circuit.Touch
{
    public class DialogSection
    {
        string _title;
        Dialog _dlg;
        List<DialogElement> _elements;

        public DialogSection (string title)
        {
            _title = title;
            _elements = new List<DialogElement> ();
        }

        public DialogSection ()
            : this (null)
        {
        }

        public string Title
        {
            set
            {
                _title = value;
            }
        }

        public Dialog Dialog
        {
            get
            {
                return _dlg;
            }
            set
            {
                _dlg = value;
            }
        }

        /// <summary>
        /// Cells and Elements return the same live list, not a copy.
        /// </summary>
        public IList<DialogElement> Cells
        {
            get
            {
                return _elements;
            }
        }

        /// <summary>
        /// The width the rows are laid out in: the dialog's, or a phone's before the dialog has one.
        /// </summary>
        public float ContentWidth
        {
            get
            {
                // With no dialog, or a table of zero width, rows are laid out at 320 points.
                var w = _dlg == null ? 0 : _dlg.TableView.Bounds.Width;
                return w > 0 ? w : 320;
            }
        }

        public UIFont ValueFont
        {
            get
            {
                // A new 17 point system font is returned on each read.
                return UIFont.SystemFontOfSize (17);
            }
        }

        public IList<DialogElement> Elements
        {
            get
            {
                return _elements;
            }
        }

        public void Clear ()
        {
            // Removed rows still reference this section.
            _elements.Clear ();
        }

        public void Add (EditInfo ei)
        {
            var elem = MultimeterEdit.RowFor (ei);
            Add (elem);
        }

        public void Add (DialogElement elem)
        {
            // The section is set before the element is stored so its first layout already has a
            // width.
            elem.Section = this;
            _elements.Add (elem);
        }
    }
}
