using System;
using System.IO;
using System.Text;

namespace PrineNex.Common.Internal.Expressions
{
	/// <summary>
	/// Splits a text into tokens, one at a time: words, numbers, quoted strings and single
	/// characters. Each character belongs to classes set with WordChars, QuoteChar, ParseNumbers
	/// and OrdinaryChar: by default letters make words, control characters and spaces separate
	/// tokens, '"' and '\'' quote strings, '/' starts a comment to the end of the line, and digits,
	/// '.' and '-' make numbers. After NextToken, <see cref="ttype"/> holds the kind of token:
	/// TT_WORD with the text in <see cref="sval"/>, TT_NUMBER with the value in
	/// <see cref="nval"/>, the quote character with the quoted text in <see cref="sval"/>,
	/// TT_EOF at the end, or the character itself.
	/// </summary>
	internal class StreamTokenizer
	{
		public const int TT_EOF = -1;
		public const int TT_EOL = '\n';
		public const int TT_NUMBER = -2;
		public const int TT_WORD = -3;

		private const int TT_NOTHING = -4;
		private const int NeedChar = int.MaxValue;

		private const byte Whitespace = 1;
		private const byte Digit = 2;
		private const byte Alpha = 4;
		private const byte Quote = 8;
		private const byte Comment = 16;

		private readonly TextReader _reader;
		private readonly byte[] _classes = new byte[256];
		private int _peek = NeedChar;
		private bool _pushedBack;

		/// <summary>
		/// The kind of the last token read.
		/// </summary>
		public int ttype = TT_NOTHING;

		/// <summary>
		/// The text of the last word or quoted string.
		/// </summary>
		public string sval;

		/// <summary>
		/// The value of the last number.
		/// </summary>
		public double nval;

		public StreamTokenizer(TextReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			_reader = reader;
			WordChars('a', 'z');
			WordChars('A', 'Z');
			WordChars(128 + 32, 255);
			WhitespaceChars(0, ' ');
			CommentChar('/');
			QuoteChar('"');
			QuoteChar('\'');
			ParseNumbers();
		}

		/// <summary>
		/// Makes the characters in the range word characters.
		/// </summary>
		public void WordChars(int low, int high)
		{
			for (int c = Math.Max(low, 0); c <= Math.Min(high, 255); c++)
				_classes[c] |= Alpha;
		}

		/// <summary>
		/// Makes the characters in the range separators.
		/// </summary>
		public void WhitespaceChars(int low, int high)
		{
			for (int c = Math.Max(low, 0); c <= Math.Min(high, 255); c++)
				_classes[c] = Whitespace;
		}

		/// <summary>
		/// Makes the character a token of its own.
		/// </summary>
		public void OrdinaryChar(int c)
		{
			if (c >= 0 && c < _classes.Length)
				_classes[c] = 0;
		}

		/// <summary>
		/// Makes the character start a comment running to the end of the line.
		/// </summary>
		public void CommentChar(int c)
		{
			if (c >= 0 && c < _classes.Length)
				_classes[c] = Comment;
		}

		/// <summary>
		/// Makes the character delimit quoted strings.
		/// </summary>
		public void QuoteChar(int c)
		{
			if (c >= 0 && c < _classes.Length)
				_classes[c] = Quote;
		}

		/// <summary>
		/// Makes digits, '.' and '-' start numbers.
		/// </summary>
		public void ParseNumbers()
		{
			for (int c = '0'; c <= '9'; c++)
				_classes[c] |= Digit;
			_classes['.'] |= Digit;
			_classes['-'] |= Digit;
		}

		/// <summary>
		/// Makes the next NextToken return the current token again.
		/// </summary>
		public void PushBack()
		{
			if (ttype != TT_NOTHING)
				_pushedBack = true;
		}

		private byte ClassOf(int c)
		{
			return c < 256 ? _classes[c] : Alpha;
		}

		private int Read()
		{
			return _reader.Read();
		}

		/// <summary>
		/// Reads the characters up to the given one, which is consumed, and keeps them as text in
		/// <see cref="sval"/>. The token becomes that character, or TT_EOF when the text ends first.
		/// </summary>
		public void ReadUntil(char end)
		{
			_pushedBack = false;
			StringBuilder text = new StringBuilder();
			int c = _peek == NeedChar ? Read() : _peek;
			_peek = NeedChar;
			while (c >= 0 && c != end)
			{
				text.Append((char)c);
				c = Read();
			}
			sval = text.ToString();
			ttype = c < 0 ? TT_EOF : end;
		}

		/// <summary>
		/// Reads the next token and returns its kind (also in <see cref="ttype"/>).
		/// </summary>
		public int NextToken()
		{
			if (_pushedBack)
			{
				_pushedBack = false;
				return ttype;
			}
			sval = null;
			int c = _peek == NeedChar ? Read() : _peek;
			_peek = NeedChar;

			// Separators and comments.
			while (true)
			{
				if (c < 0)
					return ttype = TT_EOF;
				byte cls = ClassOf(c);
				if ((cls & Whitespace) != 0)
				{
					c = Read();
					continue;
				}
				if ((cls & Comment) != 0)
				{
					while ((c = Read()) >= 0 && c != '\n' && c != '\r')
					{
					}
					continue;
				}
				break;
			}

			byte ctype = ClassOf(c);

			if ((ctype & Digit) != 0)
			{
				bool negative = false;
				if (c == '-')
				{
					c = Read();
					if (c != '.' && (c < '0' || c > '9'))
					{
						_peek = c;
						return ttype = '-';
					}
					negative = true;
				}
				double value = 0;
				int decimals = 0;
				bool seenDot = false;
				while (true)
				{
					if (c == '.' && !seenDot)
						seenDot = true;
					else if (c >= '0' && c <= '9')
					{
						value = value * 10 + (c - '0');
						if (seenDot)
							decimals++;
					}
					else
						break;
					c = Read();
				}
				_peek = c;
				if (decimals > 0)
					value /= Math.Pow(10, decimals);
				nval = negative ? -value : value;
				return ttype = TT_NUMBER;
			}

			if ((ctype & Alpha) != 0)
			{
				StringBuilder word = new StringBuilder();
				do
				{
					word.Append((char)c);
					c = Read();
				} while (c >= 0 && (ClassOf(c) & (Alpha | Digit)) != 0);
				_peek = c;
				sval = word.ToString();
				return ttype = TT_WORD;
			}

			if ((ctype & Quote) != 0)
			{
				int quote = c;
				StringBuilder text = new StringBuilder();
				c = Read();
				while (c >= 0 && c != quote && c != '\n' && c != '\r')
				{
					if (c == '\\')
					{
						c = Read();
						switch (c)
						{
							case 'n':
								c = '\n';
								break;
							case 't':
								c = '\t';
								break;
							case 'r':
								c = '\r';
								break;
						}
						if (c < 0)
							break;
					}
					text.Append((char)c);
					c = Read();
				}
				// The closing quote is consumed; a line end or the end of the text also closes.
				_peek = c == quote ? NeedChar : c;
				sval = text.ToString();
				return ttype = quote;
			}

			return ttype = c;
		}

		public override string ToString()
		{
			switch (ttype)
			{
				case TT_EOF:
					return "Token[EOF]";
				case TT_NUMBER:
					return "Token[n=" + nval + "]";
				case TT_WORD:
					return "Token[" + sval + "]";
				default:
					return "Token['" + (char)ttype + "']";
			}
		}
	}
}
