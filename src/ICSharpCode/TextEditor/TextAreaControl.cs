using System;
using System.Drawing;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor
{
	public class PasteImageEventArgs : EventArgs
	{
		public Image Image;

		public PasteImageEventArgs(Image image)
		{
			Image = image;
		}
	}

	public partial class TextAreaClipboardHandler
	{
		/// <summary>
		/// Raised by a paste whose clipboard holds an image and no text.
		/// </summary>
		public event EventHandler<PasteImageEventArgs> OnPasteImage;

		void PasteImage(Image image)
		{
			if (image != null && OnPasteImage != null)
				OnPasteImage(this, new PasteImageEventArgs(image));
		}
	}

	public partial class TextAreaControl
	{
		/// <summary>
		/// Raised on a right click in the text, with the click's position.
		/// </summary>
		public event MouseEventHandler ShowContextMenu;

		void TextArea_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && ShowContextMenu != null)
				ShowContextMenu(this, e);
		}
	}
}
