// Plain stand-in for the iOS host's MessageUI (MonoTouch.MessageUI): a mail composer that keeps what is attached;
// the host's user ends the mail with Finish, as with the sheet's Send or Cancel.
using System;
using System.Collections.Generic;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.MessageUI
{
	public enum MFMailComposeResult { Cancelled, Saved, Sent, Failed }

	public class MFComposeResultEventArgs : EventArgs
	{
		public MFComposeResultEventArgs (MFMailComposeViewController controller, MFMailComposeResult result)
		{
			Controller = controller;
			Result = result;
		}

		public MFMailComposeViewController Controller { get; private set; }
		public MFMailComposeResult Result { get; private set; }
	}

	public class MFMailComposeViewController : UINavigationController
	{
		public class Attachment
		{
			public NSData Data;
			public string MimeType;
			public string FileName;
		}

		public MFMailComposeViewController () : base (new UIViewController ())
		{
		}

		public readonly List<Attachment> Attachments = new List<Attachment> ();

		public void AddAttachmentData (NSData attachment, string mimeType, string fileName)
		{
			Attachments.Add (new Attachment { Data = attachment, MimeType = mimeType, FileName = fileName });
		}

		public event EventHandler<MFComposeResultEventArgs> Finished;

		/// <summary>The host's user ends the mail (sent, saved, cancelled or failed): Finished is raised.</summary>
		public void Finish (MFMailComposeResult result)
		{
			if (Finished != null)
				Finished (this, new MFComposeResultEventArgs (this, result));
		}
	}
}
