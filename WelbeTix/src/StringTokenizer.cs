using System;
using System.Collections;

namespace WelbeTix
{
	/// <summary>
	/// Splits a string on a set of delimiter characters, as java.util.StringTokenizer does:
	/// delimiters are not returned and no empty tokens are produced.
	/// </summary>
	public class StringTokenizer
	{
		private ArrayList tokens = new ArrayList();
		private int next = 0;

		public StringTokenizer(string source, string delimiters)
		{
			foreach (string part in source.Split(delimiters.ToCharArray()))
			{
				if (part.Length > 0)
					tokens.Add(part);
			}
		}

		/// <summary> Number of tokens not yet returned.</summary>
		public int Count
		{
			get
			{
				return tokens.Count - next;
			}
		}

		public bool HasMoreTokens()
		{
			return next < tokens.Count;
		}

		public string NextToken()
		{
			if (!HasMoreTokens())
				throw new InvalidOperationException("No more tokens");
			return (string) tokens[next++];
		}
	}
}
