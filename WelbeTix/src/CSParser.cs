/*
 * Parses a text format into nested Hashtable, ArrayList, string and number values, reading either
 * a file or the given string itself. A constructor sets up the tokenizer, and the Hashtable or
 * Vector getter then sets the tokenizer's syntax and parses one top-level value, throwing if that
 * value is not of the requested type. The format has dictionaries { key = value; }, lists ( a, b
 * ), bare or quoted words, numbers, <"n"> doubles and [..] dates. makeObject works recursively
 * with makeDictionary and makeVector, and uses pushBack so that each builder reads its own opening
 * bracket.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;

namespace WelbeTix
{
	public class CSParser
	{
		private StreamTokenizer tokenizer;
		private FileInfo sourceFile;
		private StreamReader fileReader;

		/// <summary>
		/// Parses the whole input as one value. It throws "Invalid file" when the top-level value
		/// is not a dictionary.
		/// </summary>
		public virtual Hashtable Hashtable
		{
			get
			{
				streamTokenInitializer();
				object o= makeObjectCumExceptionCatcher();
				if (o is Hashtable)
					return (Hashtable)o;
				throw new SystemException("Invalid file");
			}
			
		}
		

		public virtual ArrayList Vector
		{
			get
			{
				streamTokenInitializer();
				object o = makeObjectCumExceptionCatcher();
				if (o is ArrayList)
					return (ArrayList) o;
				throw new SystemException("Invalid file");
			}
			

		}

		/// <summary>
		/// A missing file throws. Otherwise isTokenizable opens the reader and records the file for
		/// error messages.
		/// </summary>
		public CSParser(FileInfo sourceFile)
		{
			if (sourceFile.Exists)
				isTokenizable(sourceFile);
			else
				throw new SystemException("File not found" + sourceFile);
		}

		/// <summary>
		/// If no file exists at aString, the string itself is read as the text to parse.
		/// </summary>
		public CSParser(string aString)
		{
			// isTokenizable returns false when no file exists at that path, so the text itself
			// becomes the input.
			if (!this.isTokenizable(new FileInfo(aString)))
			{
				tokenizer = new StreamTokenizer(new StringReader(aString));
			}
		}


		/// <summary>
		/// Closes the reader after each parse, and clears sourceFile after a successful one, so a
		/// later parse error on this instance cannot report the file name.
		/// </summary>
		private object makeObjectCumExceptionCatcher()
		{
			try
			{
				object aObject = this.makeObject();
				this.sourceFile = null;
				return aObject;
			}
			catch (IOException )
			{
				throw new SystemException("Unexpected IOException thrown");
			}
			finally
			{
				if(fileReader != null )
				{
					fileReader.Close();
				}
			}
			
		}

		private object makeObject()
		{
			double t;
			int aToken = tokenizer.nextToken();
			switch(aToken)
			{
				case StreamTokenizer.TT_WORD :
				// A quoted token comes back with the quote character as its type and the unquoted
				// text in sval.
				case '\'' :
				case '\"' :
				case '#' :
					return tokenizer.sval;
				case StreamTokenizer.TT_NUMBER :
					t = tokenizer.nval;
					// Whole numbers become int: 3.0 returns 3, while 2.5 stays a double.
					if (Math.Floor(t) == t)
						return (int) t;
					return t;
				case '{':
					// Pushing the brace back lets makeDictionary read and check it itself.
					tokenizer.pushBack();
					return makeDictionary();
				case '(':
					tokenizer.pushBack();
					return makeVector();
				// The bracket content is split on '/' and ':'. Exactly 6 parts go to makeDate, and
				// any other count goes to makeDateTime.
				case '[':
					tokenizer.nextToken();
					string aDate=tokenizer.sval;
					SupportClass.Tokenizer dateTokenizer=new SupportClass.Tokenizer(aDate,"/:");
					if (tokenizer.nextToken()!=']')
						throw saParserException(tokenizer.lineno(), ']');
					if (dateTokenizer.Count==6)
					{	
						return makeDate(aDate);
					}
					return makeDateTime(aDate);
				case '<':
					tokenizer.nextToken();
					string aString=tokenizer.sval;
					if (tokenizer.nextToken()!='>')
						throw saParserException(tokenizer.lineno(), '>');
					// The text between the angle brackets is parsed by Double.Parse, which uses
					// the current culture's number format.
					return  Double.Parse(aString);
			}
			
			// Any other token, including end of input, fails. The ' ' stands for no specific
			// expected token.
			throw saParserException(tokenizer.lineno(),' ');
		}

		private Hashtable makeDictionary()
		{
			Hashtable ht = new Hashtable();
			int sCurlyBracket=tokenizer.nextToken();
			if (sCurlyBracket!='{')
				throw saParserException(tokenizer.lineno(),'{');
			// Each entry must end with ';', including the last one before '}', and an empty {}
			// yields an empty table.
			while(true)
			{
				if (endOfElement('}'))
					break;
				object key=makeObject();
				// check the '='
				if (tokenizer.nextToken()!='=')
					throw saParserException(tokenizer.lineno(),'=');
				object val=makeObject();
				// check the ';'
				if (tokenizer.nextToken()!=';')
					throw saParserException(tokenizer.lineno(),';');

				//convertng 'NO' to false and 'YES' to true values.
				//because file was writting with these values..
				if(val is string && ((string) val).ToLower().Equals("no"))
				{
					val = false;
				}
				if(val is string && ((string) val).ToLower().Equals("yes"))
				{
					val = true;
				}
				
				SupportClass.PutElement(ht, key, val);
			}
			return ht;
		}

		private ArrayList makeVector()
		{
			ArrayList aVector=new ArrayList(10);
			int roundBracket=tokenizer.nextToken();
			if (roundBracket!='(')
				throw saParserException(tokenizer.lineno(),'(');
			
			// "()" gives an empty list. Because ')' is checked again at the top of the loop, a
			// trailing comma as in "(a, )" is accepted.
			while(true)
			{
				if (endOfElement(')'))
					break;
				object anObject=makeObject();
				aVector.Add(anObject);
				if (endOfElement(')'))
					break;
				// check the ','
				if (tokenizer.nextToken()!=',')
					throw saParserException(tokenizer.lineno(),',');
			}
			return aVector;
		}

		private void streamTokenInitializer()
		{
			// Characters 0 to ' ' are whitespace and 33 to 255 are word characters. The
			// punctuation is then marked ordinary so that each mark comes back as its own token
			// rather than as part of a word.
			tokenizer.resetSyntax();
			tokenizer.whitespaceChars(0,' ');
			tokenizer.wordChars(33,255);
			tokenizer.quoteChar('\'');
			tokenizer.quoteChar('"');
			tokenizer.commentChar('#');
			tokenizer.ordinaryChar('=');
			tokenizer.ordinaryChar(',');
			tokenizer.ordinaryChar(';');
			tokenizer.ordinaryChar('{');
			tokenizer.ordinaryChar('}');
			tokenizer.ordinaryChar('(');
			tokenizer.ordinaryChar(')');
			tokenizer.ordinaryChar('[');
			tokenizer.ordinaryChar(']');
			tokenizer.ordinaryChar('<');
			tokenizer.ordinaryChar('>');

			tokenizer.eolIsSignificant(false);
			tokenizer.parseNumbers();
		}

		/// <summary>
		/// Reads one token. If it is not endChar, the token is pushed back so the caller reads it
		/// again.
		/// </summary>
		private bool endOfElement(char endChar)
		{
			if (tokenizer.nextToken()==endChar)
				return true;
			// push it back somewhere
			tokenizer.pushBack();
			return false;
		}

		private object makeDate(string date)
		{
			return null;
		}

		private object makeDateTime(string date)
		{
			return null;
		}

		/// <summary>
		/// Returns false without throwing when no file exists. On true, the reader and tokenizer
		/// are ready and sourceFile is kept for error messages.
		/// </summary>
		private bool isTokenizable(FileInfo sourceFile)
		{
			try 
			{ 
				if ( File.Exists(sourceFile.FullName) )
				{
					fileReader = new StreamReader(sourceFile.FullName);
					tokenizer = new StreamTokenizer(fileReader);
					this.sourceFile = sourceFile;
					return true;
				}
				return false;
			}
			catch (FileNotFoundException )
			{
				throw new SystemException("File not found"+sourceFile);
			}
			catch (SecurityException )
			{
				throw new SystemException("Have Security Exception");
			}
		}
		
		private SystemException saParserException(int lineNo, char expectedToken)
		{
			// lineNo comes from the tokenizer's current line, and expectedToken is the character
			// the caller wanted.
			return new SystemException("Unexpected token on file :"+this.sourceFile.Name+" at line number: "+lineNo+" expecting "+expectedToken);
		}
	}
}
