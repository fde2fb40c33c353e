/*
 * Builds the property form for one circuit element. It holds a grouped Dialog inside a navigation
 * controller with a hidden bar, and rebuilds the dialog from CircuitElm.DialogGroups whenever
 * Element changes. The owner learns of completion through Finished, raised by OnFinished, and of
 * resizing through ContentSizeChanged.
 */
using System;
using System.Collections.Concurrent;
using Circuit;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using CircuitLib;
using Environment = System.Environment;

namespace Circuit.Touch
{
    public partial class ElementEditor : IDialogHost
    {
        /// <summary>
        /// Event handlers are kept in these private delegates through explicit add and remove
        /// accessors.
        /// </summary>
        Action _finished;
        UINavigationController _dlgNav;
        Action _contentSizeChanged;

        public ElementEditor(Action<Circuit.CircuitElm,int> toggleScopeValue)
        {
            _toggleScopeValue = toggleScopeValue;

            _dlg = new Dialog (this) {
                Style = UITableViewStyle.Grouped,
            };
            _dlg.ContentSizeChanged += HandleDlgContentSizeChanged;

            _dlgNav = new UINavigationController (_dlg) {
                NavigationBarHidden = true,
            };
        }

        public event Action Finished
        {
            add { _finished += value; }
            remove { _finished -= value; }
        }

        public UINavigationController NavigationController
        {
            get { return _dlgNav; }
            private set { _dlgNav = value; }
        }

        public string Title
        {
            // With no element the title is empty, and Reload passes that to the dialog.
            get { return (Element == null) ? "" : Element.ElementName; }
        }

        public float DesiredHeight
        {
            get
            {
                // The height comes from the dialog, so it follows the rows currently loaded.
                return _dlg.DesiredHeight;
            }
        }

        public bool Sizeable
        {
            get
            {
                return true;
            }
        }

        public event Action ContentSizeChanged
        {
            add { _contentSizeChanged += value; }
            remove { _contentSizeChanged -= value; }
        }

        CircuitElm _element;

        public CircuitElm Element {
            get { return _element; }
            set {
                // Reloading happens only when the element really changes, so setting the same one
                // keeps the form as it is.
                if (_element != value) {
                    _element = value;
                    OnElementChanged ();
                }
            }
        }

        void OnContentSizeChanged()
        {
            // The delegate is copied to a local before the null check so it cannot become null in
            // between.
            var d = _contentSizeChanged;
            if (d != null)
                d ();
        }

        void OnElementChanged ()
        {
                Reload ();
        }

        public void Reload ()
        {
            // The form is cleared before rebuilding so groups from the last element do not remain.
            _dlg.Clear();
            _dlg.Title = Title;
            // With a null element the dialog is left empty, apart from its empty title.
            if (Element != null) {
                // Groups are added in the order DialogGroups yields them.
                foreach (var g in CircuitElm.DialogGroups(Element)) {
                    _dlg.Add(g);
				}
			}
		}

		public void OnFinished()
		{
			// The same local-copy pattern guards against the handler list changing during the
			// check.
			var eve = _finished;
			if (eve != null) {
				eve ();
			}
		}
	}
}
