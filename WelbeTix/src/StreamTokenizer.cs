/*
 * Reads characters one at a time and sorts them with a 256-entry class table into whitespace,
 * digits, word letters, quote characters and comment characters. nextToken puts the token type in
 * ttype and the text in sval or the value in nval. It keeps one read-ahead character in peekc
 * between calls. The syntax methods edit the table, and the constructor sets up letters, '/'
 * comments, both quote characters and numbers.
 */
using System;
using System.IO;
using System.Text;

namespace WelbeTix
{
	/// <summary>
	/// Splits a character stream into words, numbers, quoted strings and single characters, with
	/// the behaviour of java.io.StreamTokenizer that CSParser relies on.
	/// </summary>
	public class StreamTokenizer
	{
		public const int TT_EOF = -1;
		public const int TT_EOL = '\n';
		public const int TT_NUMBER = -2;
		public const int TT_WORD = -3;

		private const int TT_NOTHING = -4;
		/// <summary>
		/// Sentinels held in peekc: no character is pending, or one '\n' must be skipped after a
		/// '\r' that was returned as an end of line.
		/// </summary>
		private const int NEED_CHAR = int.MaxValue;
		private const int SKIP_LF = int.MaxValue - 1;

		private const byte CT_WHITESPACE = 1;
		private const byte CT_DIGIT = 2;
		private const byte CT_ALPHA = 4;
		private const byte CT_QUOTE = 8;
		private const byte CT_COMMENT = 16;

		public int ttype = TT_NOTHING;
		public string sval;
		public double nval;

		private TextReader reader;
		private byte[] ctype = new byte[256];
		private int peekc = NEED_CHAR;
		private bool pushedBack = false;
		private bool eolIsSignificantP = false;
		private int line = 1;

		public StreamTokenizer(TextReader reader)
		{
			this.reader = reader;
			wordChars('a', 'z');
			wordChars('A', 'Z');
			// Characters 160 to 255 count as letters, while 128 to 159 stay ordinary.
			wordChars(128 + 32, 255);
			whitespaceChars(0, ' ');
			commentChar('/');
			quoteChar('"');
			quoteChar('\'');
			parseNumbers();
		}

		public void resetSyntax()
		{
			for (int i = ctype.Length; --i >= 0;)
				ctype[i] = 0;
		}

		public void wordChars(int low, int hi)
		{
			for (int i = Math.Max(low, 0); i <= hi && i < ctype.Length; i++)
				ctype[i] |= CT_ALPHA;
		}

		public void whitespaceChars(int low, int hi)
		{
			for (int i = Math.Max(low, 0); i <= hi && i < ctype.Length; i++)
				ctype[i] = CT_WHITESPACE;
		}

		public void ordinaryChar(int ch)
		{
			if (ch >= 0 && ch < ctype.Length)
				ctype[ch] = 0;
		}

		public void commentChar(int ch)
		{
			if (ch >= 0 && ch < ctype.Length)
				ctype[ch] = CT_COMMENT;
		}

		public void quoteChar(int ch)
		{
			if (ch >= 0 && ch < ctype.Length)
				ctype[ch] = CT_QUOTE;
		}

		/// <summary> Digits, '.' and '-' start numbers.</summary>
		public void parseNumbers()
		{
			for (int i = '0'; i <= '9'; i++)
				ctype[i] |= CT_DIGIT;
			ctype['.'] |= CT_DIGIT;
			ctype['-'] |= CT_DIGIT;
		}

		public void eolIsSignificant(bool flag)
		{
			eolIsSignificantP = flag;
		}

		public int lineno()
		{
			return line;
		}

		/// <summary> The next call of nextToken returns the current token again.</summary>
		public void pushBack()
		{
			if (ttype != TT_NOTHING)
				pushedBack = true;
		}

		private int charType(int c)
		{
			// Characters beyond the table, such as any letter outside Latin-1, are treated as word
			// characters.
			return c < 256 ? ctype[c] : CT_ALPHA;
		}

		public int nextToken()
		{
			if (pushedBack)
			{
				pushedBack = false;
				return ttype;
			}
			sval = null;

			int c = peekc;
			// A stored end of input (-1) is read again rather than reused.
			if (c < 0)
				c = NEED_CHAR;
			if (c == SKIP_LF)
			{
				c = reader.Read();
				if (c < 0)
					return ttype = TT_EOF;
				if (c == '\n')
					c = NEED_CHAR;
			}
			if (c == NEED_CHAR)
			{
				c = reader.Read();
				if (c < 0)
					return ttype = TT_EOF;
			}
			ttype = c;
			peekc = NEED_CHAR;

			int ct = charType(c);
			// A "\r\n" pair counts as one line because the '\n' after a '\r' is read away.
			while ((ct & CT_WHITESPACE) != 0)
			{
				if (c == '\r')
				{
					line++;
					if (eolIsSignificantP)
					{
						peekc = SKIP_LF;
						return ttype = TT_EOL;
					}
					c = reader.Read();
					if (c == '\n')
						c = reader.Read();
				}
				else
				{
					if (c == '\n')
					{
						line++;
						if (eolIsSignificantP)
							return ttype = TT_EOL;
					}
					c = reader.Read();
				}
				if (c < 0)
					return ttype = TT_EOF;
				ct = charType(c);
			}

			if ((ct & CT_DIGIT) != 0)
			{
				bool neg = false;
				if (c == '-')
				{
					c = reader.Read();
					// A '-' not followed by a digit or '.' is an ordinary character, so "-x" gives
					// '-' and then the word x.
					if (c != '.' && (c < '0' || c > '9'))
					{
						peekc = c;
						return ttype = '-';
					}
					neg = true;
				}
				double v = 0;
				int decexp = 0;
				int seendot = 0;
				while (true)
				{
					if (c == '.' && seendot == 0)
						seendot = 1;
					else if ('0' <= c && c <= '9')
					{
						v = v * 10 + (c - '0');
						// decexp counts the digits after the dot: "12.5" gives v=125 and decexp=1,
						// so the value is 12.5, and a lone "." gives 0.
						decexp += seendot;
					}
					else
						break;
					c = reader.Read();
				}
				peekc = c;
				if (decexp != 0)
					v = v / Math.Pow(10, decexp);
				nval = neg ? -v : v;
				return ttype = TT_NUMBER;
			}

			if ((ct & CT_ALPHA) != 0)
			{
				StringBuilder word = new StringBuilder();
				do
				{
					word.Append((char) c);
					c = reader.Read();
					// End of input ends the word, while digits, '.' and '-' may continue it, so
					// "a-1" is one word.
					ct = c < 0 ? CT_WHITESPACE : charType(c);
				} while ((ct & (CT_ALPHA | CT_DIGIT)) != 0);
				peekc = c;
				sval = word.ToString();
				return ttype = TT_WORD;
			}

			if ((ct & CT_QUOTE) != 0)
			{
				ttype = c;
				StringBuilder text = new StringBuilder();
				int d = reader.Read();
				while (d >= 0 && d != ttype && d != '\n' && d != '\r')
				{
					if (d == '\\')
					{
						c = reader.Read();
						int first = c;
						if (c >= '0' && c <= '7')
						{
							c = c - '0';
							int c2 = reader.Read();
							if ('0' <= c2 && c2 <= '7')
							{
								c = (c << 3) + (c2 - '0');
								c2 = reader.Read();
								// A third octal digit is taken only when the first is 0 to 3,
								// which keeps the value within 255: "\101" gives 'A', and "\477"
								// gives char 39 and then '7'.
								if ('0' <= c2 && c2 <= '7' && first <= '3')
								{
									c = (c << 3) + (c2 - '0');
									d = reader.Read();
								}
								else
									d = c2;
							}
							else
								d = c2;
						}
						else
						{
							switch (c)
							{
								case 'a': c = 0x7; break;
								case 'b': c = '\b'; break;
								case 'f': c = 0xC; break;
								case 'n': c = '\n'; break;
								case 'r': c = '\r'; break;
								case 't': c = '\t'; break;
								// Any other escaped character stands for itself, so "\q" gives q.
								case 'v': c = 0xB; break;
							}
							d = reader.Read();
						}
					}
					else
					{
						c = d;
						d = reader.Read();
					}
					// End of input right after a backslash leaves -1 here, and it is not appended.
					if (c >= 0)
						text.Append((char) c);
				}
				// The closing quote is consumed; a line end or the end of input is read again.
				peekc = (d == ttype) ? NEED_CHAR : d;
				sval = text.ToString();
				return ttype;
			}

			if ((ct & CT_COMMENT) != 0)
			{
				while ((c = reader.Read()) != '\n' && c != '\r' && c >= 0)
				{
				}
				// The line end is left for the next call, so it is counted and can come back as
				// TT_EOL.
				peekc = c;
				return nextToken();
			}

			return ttype = c;
		}
	}
}
