using System;
using System.Text;

namespace drarono.data
{
	/// <summary>A token: its kind and its text.</summary>
	public class Token
	{
		public TokenKind Kind;
		public string Value;

		public Token(TokenKind _kind, string _value)
		{
			Kind = _kind;
			Value = _value;
		}
	}

	/// <summary>Splits a string on its symbol characters only: the text between them comes back whole.</summary>
	public class StringTokenizer
	{
		private string text;
		private int pos = 0;
		private char[] symbolChars = new char[0];

		public StringTokenizer(string _text)
		{
			text = (_text == null) ? string.Empty : _text;
		}

		public char[] SymbolChars
		{
			get { return symbolChars; }
			set { symbolChars = value; }
		}

		public Token Next()
		{
			if (pos >= text.Length)
				return new Token(TokenKind.EOF, string.Empty);
			if (Array.IndexOf(symbolChars, text[pos]) != -1)
				return new Token(TokenKind.Symbol, text[pos++].ToString());
			int end = text.IndexOfAny(symbolChars, pos);
			if (end == -1)
				end = text.Length;
			string word = text.Substring(pos, end - pos);
			pos = end;
			return new Token(TokenKind.Word, word);
		}
	}
}
