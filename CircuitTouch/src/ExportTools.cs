using System;
using MonoTouch.Foundation;
using MonoTouch.MessageUI;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	/// <summary>
	/// The view of the Tools item: the export options as Dialog rows, and Mail and Print of the circuit with them.
	/// A change in a row is read into the options.
	/// </summary>
	public class ExportTools : IDialogHost, IEditable
	{
		readonly CirSim _circuit;
		readonly ExportOptions _options = new ExportOptions ();
		readonly EditInfo _format = new EditInfo ("PNG instead of PDF") { Choice = new Choice ("PDF", "PNG") };
		readonly EditInfo _crop = new EditInfo ("Crop to circuit", false);
		readonly EditInfo _blackAndWhite = new EditInfo ("Black and white", false);
		readonly EditInfo _includes = new EditInfo ("Include") { Choice = new Choice (Enum.GetNames (typeof (ExportIncludes))) };

		public ExportTools (CirSim circuit)
		{
			_circuit = circuit;
			Dialog = new Dialog (this);
			Dialog.Add (this, false, new [] { _format, _crop, _blackAndWhite, _includes,
				new EditInfo ("Mail") { Action = Mail }, new EditInfo ("Print") { Action = Print } });
		}

		public Dialog Dialog { get; private set; }

		public IEditable Circuit {
			get { return this; }
		}

		public void MarkChanged ()
		{
			_options.FileFormat = _format.Choice.SelectedItem;
			_options.CropToCircuit = _crop.IsChecked;
			_options.BlackAndWhite = _blackAndWhite.IsChecked;
			_options.Includes = (ExportIncludes)_includes.ChoiceIndex;
		}

		/// <summary>
		/// Presents a mail holding the circuit exported in the chosen format and the images of its parts;
		/// the mail is dismissed when it finishes.
		/// </summary>
		void Mail ()
		{
			var data = (_options.FileFormat == "PNG" ? (Exporter)new PngExporter (_circuit, _options) : new PdfExporter (_circuit, _options)).Export ();
			var mail = new MFMailComposeViewController ();
			mail.Finished += (sender, e) => e.Controller.DismissViewController (true, null);
			mail.AddAttachmentData ((NSData)data.Value, data.MimeType, App.Inst.File.Name + "." + data.Extension);
			App.AddPartsListToMail (mail, _circuit);
			App.Inst.PresentModalViewController (mail);
		}

		void Print ()
		{
			var printer = UIPrintInteractionController.SharedPrintController;
			printer.PrintPageRenderer = new CircuitPrintRenderer (_circuit, _options);
			printer.Present (true, null);
		}
	}
}
