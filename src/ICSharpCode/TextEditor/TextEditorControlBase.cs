/*
 * Declares the language choices for the editor's Language property.
 */
namespace ICSharpCode.TextEditor
{
	public partial class TextEditorControlBase
	{
		public enum Lanuguage { CSHARP, CSS, PHP, HTML, JAVA, JAVASCRIPT, CPP, ASP, XHTML, XML, TEXT }
	}
}
