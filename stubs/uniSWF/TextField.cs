// Stand-in for uniSWF's pumpkin.text (TextField, TextFormat): stores text and format; nothing is drawn.
using pumpkin.display;
using UnityEngine;

namespace pumpkin.text
{
	public enum TextFormatAlign { Left, Center, Right, Justify }

	public class TextFormat
	{
		public string font = "";
		public string fontClassName = "";
		public Color color = Color.black;
		public TextFormatAlign align = TextFormatAlign.Left;
	}

	/// <summary>A text field. In this stand-in it is also a MovieClip, so that a blank placeholder child looked up
	/// on missing art can be used as either (the code casts the same lookups to both).</summary>
	public class TextField : MovieClip
	{
		string _text = "";
		public TextFormat textFormat = new TextFormat();

		public string text { get { return _text; } set { _text = value ?? ""; } }
		public override string ToString() { return "[TextField " + name + " \"" + _text + "\"]"; }
	}
}
