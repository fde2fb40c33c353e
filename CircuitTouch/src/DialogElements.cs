/*
 * Row views for the edit dialog, each bound to one EditInfo. Kinds include a switch, a choice
 * list, a tappable button or link, a text field, a hosted view, and a numeric field with slider
 * and decade buttons. A row is attached to a DialogSection, which lays it out at the section's
 * ContentWidth. Each LayoutSubviews(width) builds the row's subviews on its first call,
 * repositions them on later calls, and reports a DesiredHeight. Switch, choice, text and
 * typed-number edits write back into the EditInfo and call MarkChanged on the circuit reached
 * through Section.Dialog.Host. Slider drags and decade steps instead run the value's Action.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Circuit;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using CircuitLib;
using CrossGraphics;
using System.Drawing;

namespace Circuit.Touch {
	/// <summary>
	/// Base class for all rows. Circuit walks Section.Dialog.Host, so it throws
	/// NullReferenceException until the row is in a section and that section has a dialog.
	/// </summary>
	public abstract class DialogElement : UIView {
        /// <summary>
        /// Shared by every row type for its label font. It starts null, so labels use whatever has
        /// been assigned by the time the row is first laid out.
        /// </summary>
        public static UIFont LabelFont = null;
        public static UIFont ButtonFont;

	    DialogSection _section;
	    float _desiredHeight;

	    /// <summary>
	    /// A new UIColor is built on each read, so callers do not share one instance.
	    /// </summary>
	    public static UIColor ValueColor
	    {
		    get
		    {
			    return UIColor.FromRGB (0, 100, 200);
		    }
	    }

        public static readonly UIColor LabelColor = UIColor.DarkGray;
        public static readonly UITextBorderStyle InputBorderStyle = UITextBorderStyle.RoundedRect;

        /// <summary>
        /// Filled lazily with "ValueFont ?? Section.ValueFont" on a row's first layout. Because the
        /// field is static, every row of every type then keeps the first section's font.
        /// </summary>
        static protected UIFont ValueFont;

        static protected readonly bool ios7 = IOSVersion >= 7;

		/// <summary>
		/// Implementations build subviews once, set frames from width on every call, and set
		/// DesiredHeight.
		/// </summary>
		public abstract void LayoutSubviews (float width);

		protected DialogElement (EditInfo val)
		{
			Value = val;
			BackgroundColor = UIColor.White;
		}

		public IEditable Circuit
		{
			get {
				return Section.Dialog.Host.Circuit;
			}
		}

		public DialogSection Section {
			get { return _section; }
			// Setting the section lays the element out at once, since its width comes from the
			// section.
			set { _section = value; LayoutSubviews (); }
		}

		public EditInfo Value
		{
			get;
			private set;
		}

		public float DesiredHeight
		{
			get {
				return _desiredHeight;
			}
			// Setting a new height lays the row out again, which sets the same height a second
			// time. That second set is equal, so the recursion stops after one extra pass.
			protected set {
				// Layout is run again only when the height really changes, which avoids needless
				// layout passes.
				if (_desiredHeight != value) {
					_desiredHeight = value;
					LayoutSubviews ();
				}
			}
		}

		public virtual bool Pushes
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// What selecting the row pushes, if anything.
		/// </summary>
		public virtual UIViewController Dialog
		{
			get { return null; }
		}

		/// <summary>
		/// Called when the row is selected.
		/// </summary>
		public Action<NSIndexPath> Selected;

		/// <summary>
		/// Bridges the UIKit layout call to the width-based overload.
		/// </summary>
		public override void LayoutSubviews ()
		{
			// Elements with no section have no width yet and are skipped.
			if (Section == null)
				return;
			LayoutSubviews (Section.ContentWidth);
		}
	}

	public class DialogSwitch : DialogElement
	{
		UILabel _label;
		UISwitch _switch;

		public DialogSwitch (EditInfo val) : base (val) { }
		
		void HandleSwitchValueChanged (object sender, EventArgs e)
		{
			// A two-way choice takes index 1 when the switch is on and 0 when off; a checkbox
			// takes the switch's state.
			var i = 0;
			// Example: with choices {"Off","On"} and the switch on, the loop reaches i = 1 and
			// ChoiceIndex becomes 1. With fewer than two choices and the switch on, the index is
			// left unchanged.
			foreach (var e1 in Value.Choices)	{
				if (i == (_switch.On ? 1 : 0)) {
					Value.ChoiceIndex = i;
					break;
				}
				i++;
			}
			if (Value.checkbox != null)
				Value.checkbox.Checked = _switch.On;
			// Runs after both the choice index and the checkbox have been updated, so the circuit
			// sees the finished change.
			Circuit.MarkChanged ();
		}

		public override void LayoutSubviews (float width)
		{
			// Subviews are made on the first layout only; later passes only move them.
			if (_label == null) {
				ValueFont = ValueFont ?? Section.ValueFont;
				BackgroundColor = UIColor.White;
				_label = new UILabel
				{
					Text = Value.Text,
					BackgroundColor = UIColor.Clear,
					TextColor = LabelColor,
					Font = LabelFont,
				};
				AddSubview (_label);

				// A stored value of 1 reads as on and 0 as off. The 0.1 threshold also treats
				// small values as off.
				_switch = new UISwitch()
				{
					On = Value.Value > 0.1,
				};
				// Before iOS 7 both switch tints are set to the value colour.
				if (!ios7) {
					_switch.OnTintColor = ValueColor;
					_switch.TintColor = ValueColor;
				}
				_switch.ValueChanged += HandleSwitchValueChanged;
				UserInteractionEnabled = true;
				AddSubview (_switch);
			}

			// Leaves 80 points at the right for the switch. On a 320 point width the label is 240
			// wide.
			_label.Frame = new RectangleF (0, 0, width-80, 44);
			// Right-aligned 6 points from the edge and centred vertically in the 44 point row,
			// using the switch's current bounds.
			_switch.Frame = new RectangleF (width - _switch.Bounds.Width - 6, (44 - _switch.Bounds.Height)/2, 0, 0);
			_switch.SetNeedsLayout ();
			_switch.SetNeedsDisplay ();
			DesiredHeight = 44;
		}
	}

    /// <summary>
    /// Shows the UIView carried by a DialogViewValue. The cast in layout throws for any other
    /// EditInfo type.
    /// </summary>
    public class DialogView : DialogElement
    {
        UIView _view;

        public DialogView (EditInfo val) : base (val) { }

        public override void LayoutSubviews(float width)
        {
            var v = (DialogViewValue)Value;
            // The view is swapped only when the value now holds a different object. The old one is
            // removed first so two views never stack.
            if (_view != v.View) {
                if (_view != null) {
                    _view.RemoveFromSuperview ();
                }
                _view = v.View;
                if (_view != null) {
                    AddSubview (_view);
                }
            }
            if (_view != null) {
                _view.Frame = new RectangleF (0, 0, width, 300);
            }
            // The row collapses to zero height when there is no view, and takes a fixed 300 points
            // otherwise.
            DesiredHeight = (_view != null) ? 300 : 0;
        }
    }

    public class DialogChoice : DialogElement
    {
        UILabel _label;
        UILabel _val;

        public DialogChoice (EditInfo val) : base (val) { }

        /// <summary>
        /// Each read builds a new list controller, so the list is always built from the current
        /// choices.
        /// </summary>
        public override UIViewController Dialog
        {
            get { return new SelVC (this); }
        }

        /// <summary>
        /// Table of all choices with the current one checked. Picking a row stores its index and
        /// pops back, so this controller must be pushed on a navigation stack.
        /// </summary>
        class SelVC : UITableViewController
        {
            DialogChoice C;
            bool IsAdding;

            public SelVC (DialogChoice c)
            {
                C = c;

                TableView.BackgroundColor = global::Circuit.Touch.Dialog.TableBackgroundColor;
                TableView.BackgroundView = null;
				TableView.Delegate = new ChoiceDel (this);
                TableView.DataSource = new ChoiceData (this);
                TableView.AllowsSelectionDuringEditing = true;

                // Only editable lists get an Add button and an "Edit" prefix on the title.
                if (C.CanAdd) {
                    NavigationItem.SetRightBarButtonItem (new UIBarButtonItem (UIBarButtonSystemItem.Add, (sender, e) => HandleAdd ()), false);
                    Title = "Edit " + C.Value.Text;
                }
                else {
                    Title = C.Value.Text;
                }
            }

            /// <summary>
            /// Toggles table editing and swaps the bar button between Add and Done, then reloads
            /// the last section so it redraws in the new mode.
            /// </summary>
            void HandleAdd ()
            {
                IsAdding = !IsAdding;
                TableView.SetEditing (IsAdding, true);
                if (IsAdding) {
                    NavigationItem.RightBarButtonItem = new UIBarButtonItem (UIBarButtonSystemItem.Done, (sender, e) => HandleAdd ());
                }
                else {
                    NavigationItem.RightBarButtonItem = new UIBarButtonItem (UIBarButtonSystemItem.Add, (sender, e) => HandleAdd ());
                }
                var idx = NSIndexSet.FromIndex (TableView.NumberOfSections () - 1);
                TableView.ReloadSections (idx, UITableViewRowAnimation.Automatic);
            }

            class ChoiceDel : UITableViewDelegate
            {
                SelVC S;

                public ChoiceDel (SelVC s)
                {
                    S = s;
                }

                public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
                {
                    // While adding, taps in the last section are ignored, so no choice is made by
                    // mistake.
                    if (indexPath.Section == S.TableView.NumberOfSections () - 1 && S.IsAdding)
                        return;

                    S.C.UpdateValueWithRow (indexPath.Row);
                    // Pops back as soon as a value is chosen; no confirmation step.
                    S.NavigationController.PopViewControllerAnimated (true);
                }
            }

            class ChoiceData : UITableViewDataSource
            {
                UITextField _add;
                SelVC S;

                public ChoiceData (SelVC s)
                {
                    S = s;
                }

                /// <summary>
                /// The row count is the same for every section number asked for.
                /// </summary>
                public override int RowsInSection (UITableView tableView, int section)
                {
                    return S.C.RowCount;
                }

                public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
                {
                    // A new cell is made for every row, with no reuse.
                    var cell = new UITableViewCell (UITableViewCellStyle.Default, null);
                    cell.TextLabel.Text = S.C.Value.Choices [indexPath.Row];
                    // The checkmark follows ChoiceIndex, so at most one row is marked.
                    cell.Accessory = indexPath.Row == S.C.Value.ChoiceIndex ? UITableViewCellAccessory.Checkmark : UITableViewCellAccessory.None;
                    return cell;
                }
            }
        }

        protected virtual string SelectedItemText {
            get { return (Value.ChoiceIndex >= 0) ? Value.Choices [Value.ChoiceIndex] : "<none>"; }
        }

        public override bool Pushes
        {
            // Lists of more than ten choices open in a pushed list rather than inline.
            get { return Value.Choices.Length > 10; }
        }

        public override void LayoutSubviews (float width)
        {
            if (_label == null) {
                ValueFont = ValueFont ?? Section.ValueFont;
                BackgroundColor = UIColor.White;
                _label = new UILabel
                {
                    Text = Value.Text,
                    BackgroundColor = UIColor.Clear,
                    TextColor = LabelColor,
                    Font = LabelFont,
                };
                AddSubview (_label);

                _val = new UILabel
                {
                    BackgroundColor = UIColor.Clear,
                    TextColor = ValueColor,
                    Font = ValueFont,
                    TextAlignment = UITextAlignment.Right,
                    Text = Value.ChoiceIndex >= 0 ? SelectedItemText : null,
                };

				if (ios7) {
					// On iOS 7 the value label shifts 14 points right. With a 320 point width it
					// starts at x 139 and is 320 - 44 - 155 - 14 = 107 wide. This frame is set
					// only on the first layout, so later width changes do not resize it.
					_val.Frame = new RectangleF (125 + 14, 8, width - 44 - (30 + 125) - 14, 32);
				} else {
					_val.Frame = new RectangleF (125, 8, width - 44 - (30 + 125), 32);
				}

                AddSubview (_val);
                // Short lists sync the index from the chosen text.
                if (Value.Choices.Length <= 10) {
                    for (var j = 0; j < Value.Choices.Length; j++) {
                        // If no choice matches the selected item's text, the existing ChoiceIndex
                        // is kept.
                        if (Value.Choices [j] == Value.Choice.SelectedItem) {
                            Value.ChoiceIndex = j;
                            break;
                        }
                    }
                }

				UserInteractionEnabled = true;
				
				// Runs after the index sync, so the shown text reflects the synced index.
				UpdateValue ();
			}

			// The label column is a fixed 125 points wide, matching where the value starts.
			_label.Frame = new RectangleF (0, 0, 125, 44);

			DesiredHeight = 44;
		}

        void UpdateValue ()
        {
            _val.Text = SelectedItemText;
        }

        protected virtual bool CanAdd
        {
            get { return Value.CanAdd; }
        }

        protected virtual void AddRow (string newFolder)
        {
        }

        protected virtual int RowCount
        {
            get { return Value.Choices.Length; }
        }

        /// <summary>
        /// The table row number is used directly as the choice index, so rows and Choices must be
        /// in the same order.
        /// </summary>
        protected virtual void UpdateValueWithRow (int index)
        {
            Value.ChoiceIndex = index;
                            
            UpdateValue ();
            Circuit.MarkChanged ();
        }
	}

	/// <summary>
	/// Row that behaves as a button, with tap handling done in TouchesEnded rather than through a
	/// UIButton.
	/// </summary>
	public abstract class DialogButton : DialogElement
	{
		UILabel _label;

		protected DialogButton (EditInfo val) : base (val) { }

		protected abstract void OnTapped ();

		public override void TouchesEnded (NSSet touches, UIEvent evt)
		{
			// The tap counts only if the lifting touch is still inside the row's bounds. Either
			// way the background is reset to white.
			if (touches.AnyObject != null)
				if (Bounds.Contains(((UITouch)touches.AnyObject).LocationInView(this)))
				{
					this.OnTapped();
					base.BackgroundColor = UIColor.FromWhiteAlpha(1f, 1f);
				}
				else
					base.BackgroundColor = UIColor.FromWhiteAlpha(1f, 1f);
		}

		public override void LayoutSubviews (float width)
		{
			if (_label == null) {
				ValueFont = ValueFont ?? Section.ValueFont;
				BackgroundColor = UIColor.White;
				_label = new UILabel
				{
					Text = Value.Text,
					BackgroundColor = UIColor.Clear,
                    TextColor = ios7 ? TintColor : UIColor.Gray,
                    Font = ButtonFont,
					TextAlignment = UITextAlignment.Center,
				};
				AddSubview (_label);
				UserInteractionEnabled = true;
			}

			_label.Frame = new RectangleF (0, 0, width - 44, 44);

			DesiredHeight = 44;
		}
	}

	/// <summary>
	/// Runs the value's Action on tap. It does not call MarkChanged itself.
	/// </summary>
	public class DialogAction : DialogButton
	{
		public DialogAction (EditInfo val) : base (val) { }

		protected override void OnTapped ()
		{
			Value.Action ();
		}
	}

	/// <summary>
	/// ActionObject must be a UIViewController, or the cast throws. It is pushed on the navigation
	/// controller of the section's dialog.
	/// </summary>
	public class DialogLink : DialogButton
	{
		public DialogLink (EditInfo val) : base (val) { }

		protected override void OnTapped ()
		{
			var button = (DialogButtonValue)Value;
			var vc = (UIViewController)button.ActionObject;
			Section.Dialog.NavigationController.PushViewController (vc, true);
		}
	}

	public class DialogText : DialogElement
	{
		UILabel _label;
		UITextField _input;

		public DialogText (EditInfo val) : base (val) { }

		void Commit ()
		{
			// Only a real change is written back, so leaving the field untouched does not mark the
			// document changed.
			if (_input.Text != Value.textf.Text) {
				Value.textf.Text = _input.Text;
				Circuit.MarkChanged ();
			}
		}

		void Handle_inputEditingDidEnd (object sender, EventArgs e)
		{
			Commit ();
		}
		
		public override void LayoutSubviews (float width)
		{
			if (_label == null) {
				ValueFont = ValueFont ?? Section.ValueFont;
				BackgroundColor = UIColor.White;
				_label = new UILabel
				{
					Text = Value.Text,
					BackgroundColor = UIColor.Clear,
					TextColor = LabelColor,
					Font = LabelFont,
				};
				AddSubview (_label);

				_input = new UITextField
				{
					BackgroundColor = UIColor.Clear,
					TextColor = ValueColor,
					Font = ValueFont,
					AutocorrectionType = UITextAutocorrectionType.No,
					AutocapitalizationType = UITextAutocapitalizationType.None,
					Delegate = new InTextDel (),
					Text = Value.textf.Text,
				};
				// The frame is computed from the width at the first layout only. Later layouts
				// move only the label.
				_input.Frame = new RectangleF (125, 7, width - 44 - (30 + 125), 32);

				_input.EditingDidEnd += Handle_inputEditingDidEnd;

				AddSubview (_input);
				UserInteractionEnabled = true;
			}

			_label.Frame = new RectangleF (0, 0, 125, 44);

			DesiredHeight = 44;
		}

		class InTextDel : UITextFieldDelegate
		{
			public InTextDel ()
			{
			}
		}
	}

	/// <summary>
	/// Numeric row with a text field, a slider on a logarithmic scale, and left and right buttons
	/// that step the value by a power of ten. Layout and slider code cast Value to
	/// DialogDoubleValue, so the row needs that type to be laid out.
	/// </summary>
	public class DialogValue : DialogElement
	{
		UILabel _label;
		UITextField _input;
		protected UISlider _slider;
		UIButton _leftButton, _rightButton;

        /// <summary>
        /// Arrow images are loaded once in the static constructor and shared by every value row.
        /// </summary>
        static UIImage _leftImage, _rightImage;

		public DialogValue (EditInfo val) : base (val) { }

		/// <summary>
		/// Cached by UpdateSlider and read by HandleSliderValueChanged to invert the mapping. A
		/// slider move therefore relies on UpdateSlider having run, which the first layout ensures.
		/// </summary>
		double _sliderPow;
		double _sliderMin, _sliderMax;
		bool _sliderValuePositive;

        static DialogValue()
        {
            _leftImage = UIImage.FromFile ("left.png");
            _rightImage = UIImage.FromFile ("right.png");
        }

		void ChangeMagnitude (int amount)
		{
			var d = ((DialogDoubleValue)Value).ScalarValue;
			// Steps by a decade and snaps to a power of ten: 4700 gives order 3, then 10000 or
			// 1000. The sign is kept apart, as the slider keeps it: -4700 gives -10000 or -1000.
			double order = Math.Floor (Math.Log10 (Math.Abs (d)));
			order += amount;
			d = Math.CopySign (Math.Pow (10, order), d);
			// The text and slider are refreshed before the action runs, so the action sees the
			// display already in step.
			Value.Value = d;
			DisplayValue (true, true);
			Value.Action ();
		}

		void HandleLeftButtonClick (object sender, EventArgs e)
		{
			ChangeMagnitude (-1);
		}

		void HandleRightButtonClick (object sender, EventArgs e)
		{
			ChangeMagnitude (1);
		}

		protected void Commit (bool upInput, bool upSlider)
		{
			// Integer values are parsed as Int32 and all others as double. For example, "4.7"
			// typed into an integer row fails to parse.
			if (Value is DialogIntValue) {
				int i;
				// Input that does not parse restores the shown text from the stored value and
				// changes nothing.
				if (!Int32.TryParse (_input.Text, out i)) {
					// Only the input is restored; the slider already matches the stored value.
					DisplayValue (true, false);
					return;
				}
				Value.Value = i;
			} else {
				double d;
				if (!Double.TryParse (_input.Text, out d)) {
					DisplayValue (true, false);
					return;
				}
				Value.Value = d;
			}
			DisplayValue (upInput, upSlider);
			Circuit.MarkChanged ();
		}

		void HandleInputEditingDidEnd (object sender, EventArgs e)
		{
			// The field already shows what the user typed, so only the slider is refreshed.
			Commit (false, true);
		}

		protected void DisplayValue (bool upInput, bool upSlider)
		{
			if (upInput) {
				// The text comes from ToString on the stored value, so it follows the current
				// culture.
				_input.Text = Value.Value.ToString ();
			}
			if (upSlider)
				UpdateSlider ();
		}

		protected virtual void UpdateSlider ()
		{
			var dblVal = (DialogDoubleValue)Value;
			// The slider range is chosen by the value's current mode, so a mode change needs
			// UpdateSlider again.
			var range = dblVal.SliderValues [dblVal.ValueMode];
			_sliderPow = range.Power;
			_sliderMin = range.Minimum;
			_sliderMax = range.Maximum;
			// Zero counts as not positive, so the negative branch takes the log of -0.
			_sliderValuePositive = dblVal.ScalarValue > 0;
			double f;
			if (_sliderValuePositive) {
				// Slider position is the log of the value's size in the slider base, mapped from
				// the range to 0..1: base 10, range 0..6 and value 1000 give 0.5. The sign is kept
				// apart so negative values work too.
				f = Math.Log (dblVal.ScalarValue, _sliderPow);
			} else {
				f = Math.Log (-dblVal.ScalarValue, (_sliderPow));
			}
			// The log is mapped linearly onto 0..1 between the range's Minimum and Maximum.
			_slider.Value = (float)((f - _sliderMin) / (_sliderMax - _sliderMin));
			_slider.SetNeedsDisplay ();
		}

		protected virtual void HandleSliderValueChanged (object sender, EventArgs e)
		{
			var sv = _slider.Value;
			// Inverse of UpdateSlider: position 0.5 with base 10 and range 0..6 gives 10^3 = 1000,
			// with the stored sign put back.
			double f = sv * (_sliderMax - _sliderMin) + _sliderMin;
			f = Math.Pow (_sliderPow, f);
			var valueD = (DialogDoubleValue)Value;
			valueD.ScalarValue = _sliderValuePositive ? f : -f;
			// The slider is not rewritten here, which keeps it from being reset while it is being
			// dragged.
			DisplayValue (true, false);
			Value.Action ();
		}

		public override void LayoutSubviews (float width)
		{
			if (_label == null) {
				ValueFont = ValueFont ?? Section.ValueFont;
				BackgroundColor = UIColor.White;
				_label = new UILabel
				{
					Text = Value.Text,
					BackgroundColor = UIColor.Clear,
					TextColor = LabelColor,
					Font = LabelFont,
				};
				AddSubview (_label);

				_input = new UITextField
				{
					BackgroundColor = UIColor.Clear,
					TextColor = ValueColor,
					Font = ValueFont,
					AutocorrectionType = UITextAutocorrectionType.No,
					AutocapitalizationType = UITextAutocapitalizationType.None,
					Delegate = new InValueDel (),
					ClearButtonMode = UITextFieldViewMode.UnlessEditing,
				};
				// The input field sits at a fixed x of 175 and is 44 points wide, whatever the row
				// width.
				_input.Frame = new RectangleF (175, 7, 44, 32);
				_input.TextAlignment = UITextAlignment.Right;
				_input.EditingDidEnd += HandleInputEditingDidEnd;
				AddSubview (_input);

                _slider = new UISlider ();
				_slider.ValueChanged += HandleSliderValueChanged;
				if (ios7) {
					// The slider sits at y = 44 - 30 - 14 = 0. On iOS 7 with a 320 point width it
					// starts at x 139 and is 320 - 44 - 139 = 137 wide.
					_slider.Frame = new RectangleF (125 + 14, 44 - 30 - 14, width - 44 - (125 + 14), 30);
				} else {
					_slider.Frame = new RectangleF (125, 44 - 30 - 14, width - 44 - 125, 30);
				}
				AddSubview (_slider);
				UserInteractionEnabled = true;

				_leftButton = UIButton.FromType (UIButtonType.System);
                _leftButton.SetImage (_leftImage, UIControlState.Normal);
				_leftButton.Frame = new RectangleF (125 + 2, 7 - 2, 30, 30);
				_leftButton.TouchUpInside += HandleLeftButtonClick;
				AddSubview (_leftButton);

				_rightButton = UIButton.FromType (UIButtonType.System);
                _rightButton.SetImage (_rightImage, UIControlState.Normal);
				// The right button is placed 34 points in from the right edge of the width at
				// first layout.
				_rightButton.Frame = new RectangleF (width - 32 - 2, 7 - 2, 30, 30);
				_rightButton.TouchUpInside += HandleRightButtonClick;
				AddSubview (_rightButton);
				// Fills both the field and the slider once all controls exist, since UpdateSlider
				// writes to the slider.
				DisplayValue (true, true);
			}

			_label.Frame = new RectangleF (0, 0, 125, 44);

			// Height comes from the edit info, since value editors may need more than one row.
			DesiredHeight = Value.EditorHeight;
		}

		class InValueDel : UITextFieldDelegate
		{
			public InValueDel ()
			{
			}
		}
	}
}
