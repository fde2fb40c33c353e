// Plain stand-in for the iOS host's CoreGraphics (MonoTouch.CoreGraphics): a CGContext draws nothing, it records
// each drawing call with its arguments (Calls), so a test or a run can read back what was drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MonoTouch.CoreGraphics
{
	public class CGContext : IDisposable
	{
		/// <summary>One drawing call: the CGContext method's name and its arguments.</summary>
		public class Call
		{
			public string Name;
			public object[] Args;

			public override string ToString ()
			{
				return Name + " " + string.Join (" ", Args.Select (a => Convert.ToString (a, System.Globalization.CultureInfo.InvariantCulture)));
			}
		}

		public readonly List<Call> Calls = new List<Call> ();

		/// <summary>The size of the image, page or view drawn into.</summary>
		public SizeF Size { get; set; }

		public void Record (string name, params object[] args)
		{
			lock (Calls)
				Calls.Add (new Call { Name = name, Args = args });
		}

		/// <summary>One line per call: name and arguments.</summary>
		public override string ToString ()
		{
			lock (Calls)
				return string.Join ("\n", Calls) + "\n";
		}

		public void SaveState () { Record ("SaveState"); }
		public void RestoreState () { Record ("RestoreState"); }
		public void TranslateCTM (float tx, float ty) { Record ("TranslateCTM", tx, ty); }
		public void ScaleCTM (float sx, float sy) { Record ("ScaleCTM", sx, sy); }

		public void Dispose ()
		{
		}
	}
}
