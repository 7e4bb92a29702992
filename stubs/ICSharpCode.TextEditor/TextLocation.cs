// Stand-in for the editor core that the project's ICSharpCode.TextEditor fork extends (not served
// by any registry): a position in the text, X the column and Y the line.
namespace ICSharpCode.TextEditor
{
	public struct TextLocation
	{
		public int X;
		public int Y;

		public TextLocation(int column, int line)
		{
			X = column;
			Y = line;
		}

		public static bool operator ==(TextLocation a, TextLocation b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(TextLocation a, TextLocation b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is TextLocation && (TextLocation)obj == this; }
		public override int GetHashCode() { return X ^ (Y << 16); }
		public override string ToString() { return "(" + X + ", " + Y + ")"; }
	}

	public enum TextAreaUpdateType { WholeTextArea, SingleLine }

	public class TextAreaUpdate
	{
		public TextAreaUpdateType TextAreaUpdateType;
		public TextLocation Position;

		public TextAreaUpdate(TextAreaUpdateType type, TextLocation position)
		{
			TextAreaUpdateType = type;
			Position = position;
		}
	}

	public class BracketHighlight
	{
		public TextLocation OpenBrace;
		public TextLocation CloseBrace;

		public BracketHighlight(TextLocation openBrace, TextLocation closeBrace)
		{
			OpenBrace = openBrace;
			CloseBrace = closeBrace;
		}
	}
}
