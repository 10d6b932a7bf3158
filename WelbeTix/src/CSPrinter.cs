using System;
using System.Collections;
using System.Text;
using System.IO;

namespace WelbeTix
{
	/// <summary>
	/// Writes Hashtable and ArrayList trees in the bracketed format that CSParser reads.
	/// </summary>
	public class CSPrinter
	{
		private StreamWriter fileToWrite;
		private bool useLocks=false;

		/// <summary>
		/// The file to which startPrintHashtable writes the output
		/// </summary>
		private FileInfo outputFile=null;

		/// <summary>
		/// The buffer is started again by each print, so it holds only the latest output.
		/// </summary>
		private StringBuilder stringToCopy;

		private void InitBlock()
		{
			this.stringToCopy = new StringBuilder("");
		}
		public CSPrinter()
		{
			InitBlock();
		}

		public CSPrinter(FileInfo fileName)
		{
			InitBlock();
			try 
			{
				this.outputFile = fileName;
			}
			catch (IOException ) 
			{
				throw new SystemException(fileName+"cannot be opened");
			}
		}
		/// <summary>
		/// Prints the complete thing into stringToCopy buffer.
		/// The Buffer may be private since it will encapsulate error in buffer size
		/// Put the data in buffer and return a string
		/// This string can be used for do the writing operation
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		public virtual string printToScreen(object a)
		{
			InitBlock();
			this.printObject(a,0);
			return this.stringToCopy.ToString();
		}

		public virtual string startPrintHashtable (object a)
		{
			try 
			{ 
				InitBlock();
				this.printObject(a,0);
				if (useLocks)
				{
					StringBuilder aStringBuffer = stringToCopy;
				}
				else 
				{ 
					// Create overwrites any existing file; outputFile is null when the
					// parameterless constructor was used.
					FileStream fs=new FileStream(this.outputFile.FullName,FileMode.Create,FileAccess.ReadWrite);
					StreamWriter sw= new StreamWriter(fs);
					
					sw.Write(stringToCopy.ToString());
					sw.Close();
				}
				return stringToCopy.ToString();
			}
			catch (IOException e)
			{ 
				System.Console.WriteLine(e);
				throw new SystemException("Unexpected IOException thrown");
			}
		}

		private void printObject(object t, int tab)
		{
			if (t is Hashtable)
			{
				this.appendLine("{");
				// The pre-increment makes the nested entries one tab deeper and the closing
				// bracket one tab shallower.
				this.printObject((Hashtable)t,++tab);
				printTab(tab-1);
				this.append("}");
			}
			else if (t is ArrayList)
			{
				this.appendLine("(");
				this.printObject((ArrayList)t,++tab);
				printTab(tab-1);
				this.append(")");
			}
			else if (t is string)
			{
				this.append(quote((string)t));
			}
			else if (t is DateTime)
			{
				this.append(this.formatDate((DateTime)t));
			}
			else if(t is Double)
			{
				this.append("<\"" + t.ToString() + "\">");
			}
			else
			{
				// Values such as bool are quoted as text, so true is written "True" and is read
				// back as a string.
				this.append("\""+t.ToString()+"\"");
			}
		}

		public virtual string formatDate(DateTime date)
		{
			return null;
		}

		private void printObject(ArrayList t, int tab)
		{
			IEnumerator eValues=t.GetEnumerator();
			while(eValues.MoveNext())
			{
				printTab(tab);
				this.printObject(eValues.Current, tab+1);
				// Every list item is followed by a comma, including the last one, and CSParser
				// accepts this.
				appendLine(",");
			}
		}

		private void printObject(Hashtable t, int tab)
		{
			IEnumerator eKeys=t.Keys.GetEnumerator();
			while(eKeys.MoveNext())
			{
				object key=eKeys.Current;
				printTab(tab);
				// Keys are always quoted, so integer keys are read back as strings.
				append(quote(key.ToString())+" = ");
				this.printObject(t[key],tab);
				this.appendLine(";");
			}
		}


		/// <summary>
		/// Quotes a string the way the parser reads it back: backslashes and quotes escaped.
		/// </summary>
		private static string quote(string t)
		{
			return "\""+t.Replace("\\","\\\\").Replace("\"","\\\"")+"\"";
		}

		private void appendLine(string t)
		{
			this.append(t+"\r\n");
		}

		private void append(string t)
		{
			stringToCopy.Append(t);
		}

		private void printTab(int no)
		{
			for (int i=0;i<no;i++)
				this.append("\t");
		}


		/// <summary>
		/// Allows only letters, spaces and parentheses; ToUpper means lowercase letters pass too.
		/// </summary>
		private void validateString(string aString)
		{
			for (int i=0;i<aString.Length;i++)
				if ((!(aString.ToUpper()[i]<='Z' && aString.ToUpper()[i]>='A')) && 
                    aString[i] != ' ' &&
                    aString[i] != '(' &&
                    aString[i] != ')')
				throw new SystemException("Not a valid string");
		}
	}
}
