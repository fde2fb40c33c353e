using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	public partial class Dialog
	{
		public static readonly UIColor TableBackgroundColor = UIColor.FromRGB (239, 239, 244);

		public event Action ContentSizeChanged;

		public UITableViewStyle Style { get; set; }

		public IList<DialogSection> Sections {
			get { return _sections; }
		}

		public void Clear ()
		{
			_sections.Clear ();
			Refresh ();
		}

		/// <summary>
		/// A group of an element's values as one section titled by the group.
		/// </summary>
		public void Add (IGrouping<string, EditInfo> group)
		{
			var sec = new MultimeterEdit.EditSec (_dialogHost, _dialogHost.Circuit, true) { Title = group.Key };
			sec.AddAll (group);
			Add (sec);
		}
	}

	/// <summary>
	/// Range of a value's slider: the slider runs over Power^Minimum .. Power^Maximum.
	/// </summary>
	public class SliderRange
	{
		public double Power = 10, Minimum, Maximum;
	}

	/// <summary>
	/// A number edited by a DialogValue row: its text, its slider over six decades around it, and its decade buttons.
	/// </summary>
	public class DialogDoubleValue : EditInfo
	{
		public DialogDoubleValue (EditInfo source)
			: base (source.Text, source.Value)
		{
			Source = source;
			var magnitude = Math.Abs (source.Value);
			var mid = magnitude > 0 ? Math.Floor (Math.Log10 (magnitude)) : 0;
			SliderValues = new [] { new SliderRange { Minimum = mid - 3, Maximum = mid + 3 } };
			Action = () => MultimeterEdit.Commit (this);
		}

		/// <summary>
		/// The element's value this row edits.
		/// </summary>
		public EditInfo Source { get; private set; }

		public SliderRange[] SliderValues { get; private set; }
		public int ValueMode { get; set; }

		public double ScalarValue {
			get { return Value; }
			set { Value = value; }
		}
	}

	public class DialogIntValue : DialogDoubleValue
	{
		public DialogIntValue (EditInfo source) : base (source) { }
	}

	/// <summary>
	/// A row that opens what ActionObject holds.
	/// </summary>
	public class DialogButtonValue : EditInfo
	{
		public DialogButtonValue (string name, object actionObject)
			: base (name)
		{
			ActionObject = actionObject;
		}

		public object ActionObject { get; private set; }
	}

	/// <summary>
	/// A row showing View; the app itself makes none.
	/// </summary>
	public abstract class DialogViewValue : EditInfo
	{
		protected DialogViewValue () : base (null)
		{
		}

		public UIView View { get; protected set; }
	}

	public static class MultimeterEdit
	{
		/// <summary>
		/// The row of the kind a value needs: a switch for on/off and two-way choices, a choice, a text, an action,
		/// a link, a view, else a number.
		/// </summary>
		public static DialogElement RowFor (EditInfo ei)
		{
			if (ei is DialogViewValue)
				return new DialogView (ei);
			if (ei is DialogButtonValue)
				return new DialogLink (ei);
			if (ei is DialogDoubleValue)
				return new DialogValue (ei);
			if (ei.checkbox != null || (ei.Choice != null && ei.Choices.Length == 2))
				return new DialogSwitch (ei);
			if (ei.Choice != null)
				return new DialogChoice (ei);
			if (ei.textf != null)
				return new DialogText (ei);
			if (ei.Link != null)
				return new DialogLink (new DialogButtonValue (ei.Text, new SimpleContentViewController (new UILabel { Text = ei.Link }) { Title = ei.Text }));
			if (ei.Action != null)
				return new DialogAction (ei);
			var v = ei.IsIntegral ? new DialogIntValue (ei) : new DialogDoubleValue (ei);
			return new DialogValue (v);
		}

		/// <summary>
		/// Hands a row's value to its element through setEditValue, when it differs from what the element holds,
		/// after an undo mark, and marks the element's circuit changed.
		/// </summary>
		public static void Commit (EditInfo v)
		{
			var d = v as DialogDoubleValue;
			var src = d != null ? d.Source : v;
			if (d != null)
				src.Value = d.Value;
			var elm = src.Element;
			if (elm == null || State (elm.getEditInfo (src.ValueIndex)) == State (src))
				return;
			elm.Circuit.setCircuitUndoMark ();
			elm.Circuit.Edit (() => elm.setEditValue (src.ValueIndex, src));
			elm.Circuit.MarkChanged ();
		}

		static string State (EditInfo e)
		{
			if (e == null)
				return null;
			return e.Value + "|" + (e.Choice == null ? -1 : e.ChoiceIndex) + "|" + (e.checkbox != null && e.checkbox.Checked) + "|" + (e.textf == null ? null : e.textf.Text);
		}

		public class EditSec : DialogSection
		{
			public EditSec (IDialogHost host, IEditable circuit, bool showTitles)
			{
				Host = host;
				Circuit = circuit;
				ShowTitles = showTitles;
			}

			public IDialogHost Host { get; private set; }
			public IEditable Circuit { get; private set; }
			public bool ShowTitles { get; private set; }

			public void AddAll (IEnumerable<EditInfo> eds)
			{
				foreach (var ei in eds)
					Add (ei);
			}
		}
	}
}
