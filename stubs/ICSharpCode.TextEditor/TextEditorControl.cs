// Stand-in for the editor core that the project's ICSharpCode.TextEditor fork extends (not served
// by any registry): the editor control, holding one text area control, and the clipboard handler.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor
{
	public partial class TextAreaClipboardHandler
	{
		readonly TextArea textArea;

		public TextAreaClipboardHandler(TextArea textArea)
		{
			this.textArea = textArea;
		}

		public void Paste(object sender, EventArgs e)
		{
			Paste(Clipboard.GetDataObject());
		}

		/// <summary>
		/// Pastes what data holds: its text, else its image (Mono's X11 clipboard does not carry
		/// images inside one process, so a caller may hand the data in).
		/// </summary>
		public void Paste(IDataObject data)
		{
			if (data == null) {
				return;
			}
			if (data.GetDataPresent(DataFormats.UnicodeText) || data.GetDataPresent(DataFormats.Text)) {
				textArea.InsertString((string)(data.GetData(DataFormats.UnicodeText) ?? data.GetData(DataFormats.Text)));
			} else if (data.GetDataPresent(DataFormats.Bitmap)) {
				PasteImage(data.GetData(DataFormats.Bitmap) as Image);
			}
		}
	}

	public partial class TextAreaControl : Panel
	{
		public readonly TextArea TextArea = new TextArea();

		public TextAreaControl()
		{
			TextArea.Dock = DockStyle.Fill;
			TextArea.MouseUp += TextArea_MouseUp;
			Controls.Add(TextArea);
		}
	}

	public partial class TextEditorControlBase : UserControl
	{
		readonly TextAreaControl activeTextAreaControl = new TextAreaControl();

		public TextEditorControlBase()
		{
			activeTextAreaControl.Dock = DockStyle.Fill;
			Controls.Add(activeTextAreaControl);
			Font = new Font(FontFamily.GenericMonospace, 10);
		}

		public TextAreaControl ActiveTextAreaControl
		{
			get { return activeTextAreaControl; }
		}

		public override string Text
		{
			get { return activeTextAreaControl.TextArea.Text; }
			set {
				TextArea textArea = activeTextAreaControl.TextArea;
				textArea.Text = value ?? "";
				textArea.SelectionManager.ClearSelection();
				textArea.Caret.Position = new TextLocation(0, 0);
				textArea.WriteToTextBox();
			}
		}
	}

	public partial class TextEditorControl : TextEditorControlBase
	{
	}
}
