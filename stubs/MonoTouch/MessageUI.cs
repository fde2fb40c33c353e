// Plain stand-in for the iOS host's MessageUI (MonoTouch.MessageUI): a mail composer that keeps what is attached.
using System.Collections.Generic;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.MessageUI
{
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
	}
}
