using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Data;
using System.Globalization;

namespace WelbeTix
{
	
	public class CSUtils
	{
		
		/// <summary> Returns the current date moved back by the given number of days.
		/// </summary>
		/// <param name="offSet">number of days to go back
		/// </param>
		public static System.DateTime currentDate(int offSet)
		{
			System.DateTime date = System.DateTime.Now;
			TimeSpan days = new TimeSpan(- offSet, 0, 0, 0);
			System.DateTime currentDate = date.Add(days);
			return currentDate;
		}
		
		/// <summary> Removes all double quotes from the line.</summary>
		public static System.String cleanString(System.String line)
		{
			char doubleQuotes = (char) (34);
			System.String cleanConst = "" + doubleQuotes;
			System.String cleanedString = System.Convert.ToString(line).Replace(cleanConst, "");
			return cleanedString;
		}
		
		/// <summary> Removes the empty strings from the list.</summary>
		public static System.Collections.ArrayList eliminateEmptyStrings(System.Collections.ArrayList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				System.String str = list[i].ToString();
				if (str.Equals(""))
				{
					list.Remove(str);
					i--;
				}
			}
			return list;
		}
		
		/// <summary> uses the console to print all of the elements of an array
		/// list.
		/// </summary>
		/// <param name="list">a list of strings (user supplied)
		/// </param>
		public static void printArrayList(System.Collections.ArrayList list)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("(\n");
			for (int i = 0; i < list.Count; i++)
			{
				System.Object anItem = list[i];
				sb.Append("\t" + anItem + "\n");
			}
			sb.Append(");\n");
			System.Console.WriteLine(sb.ToString());
		}
		
		/// <summary> Returns a list of lines inputed.
		/// This method parses an input String into lines and returns an ArrayList of each line.
		///</summary>
		/// <returns> ArrayList representing the input string.
		/// </returns>
		public static System.Collections.ArrayList getLinesForString(System.String value)
		{
			try
			{
				System.IO.StringReader reader = new System.IO.StringReader(value);
				System.Collections.ArrayList lines = new System.Collections.ArrayList();
				System.String line;
				while ((line = reader.ReadLine()) != null)
				{
					lines.Add(line);
				}
				reader.Close();
				return lines;
			}
			catch (System.IO.IOException e)
			{
				return null;
			}
		}
		
		/// <summary> Used as a convenience method to eliminate constructing a StringTokenizer
		/// class.
		///</summary>
		/// <param name="buffer">the input string (user supplied)
		/// </param>
		/// <returns> object signifying the list of elements in the input string
		///</returns>
		public static System.Collections.ArrayList convertStringToArray(System.String buffer, System.String delimiters)
		{
			if (buffer == null)
				return new System.Collections.ArrayList();
			StringTokenizer tokenizer = new StringTokenizer(buffer, delimiters);
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			while (tokenizer.HasMoreTokens())
			{
				list.Add(tokenizer.NextToken().Trim());
			}
			return list;
		}
		
		public static System.Collections.ArrayList getPartVectorForString(System.String str, int partLength)
		{
			System.Collections.ArrayList partVector = new System.Collections.ArrayList(10);
			if (str.Length == 0)
			{
				partVector.Add(str);
				return partVector;
			}
			int noOfElements = (int) System.Math.Ceiling((double) str.Length / partLength);
			for (int i = 0; i < noOfElements - 1; i++)
			{
				partVector.Add(str.Substring(partLength * i, partLength * (i + 1) - partLength * i));
			}
			partVector.Add(str.Substring(partLength * (noOfElements - 1), str.Length - partLength * (noOfElements - 1)));
			return partVector;
		}
		
		/// <summary> Reads the stream byte by byte into a string and closes it.</summary>
		public static System.String stringValueFromStream(System.IO.Stream io)
		{
			try
			{
				System.Text.StringBuilder strValue = new System.Text.StringBuilder();
				int intValue;
				while ((intValue = io.ReadByte()) != - 1)
				{
					strValue.Append((char) intValue);
				}
				io.Close();
				return strValue.ToString();
			}
			catch (System.Exception e)
			{
				throw new System.SystemException("Can not convert io to String");
			}
		}
		
		public static sbyte[] ToSByteArray(byte[] byteArray)
		{
			sbyte[] sbyteArray = new sbyte[byteArray.Length];
			for (int index = 0; index < byteArray.Length; index++)
				sbyteArray[index] = (sbyte) byteArray[index];
			return sbyteArray;
		}
		
		
		/// <summary> Parses the date string with the given format; returns the current
		/// date if it can not be parsed.
		/// </summary>
		public static System.DateTime getDateForFormat(System.String dateString, System.String format)
		{
			try
			{
				System.DateTime d = System.DateTime.ParseExact(dateString, format, null);
				return d;
			}
			catch (System.Exception e)
			{
					return System.DateTime.Now;
			}
		}
		
		
		/// <summary> Method dateStringFormatter. creates a string from a date with the supplied format
		/// </summary>
		/// <returns> formatted date, or null if the format is invalid
		///</returns>
		public static System.String dateStringFormatter(System.DateTime date, System.String format)
		{
			try
			{
				
				System.String newDateString = date.ToString(format);
				return newDateString;
			}
			catch (System.Exception e)
			{
				return null;
			}
		}
		
		/// <summary> Takes a DataTable object and converts it into a file which contains
		/// comma separated values per row. The columnNames are the first row of the file
		/// and are comma separated.
		///</summary>
		/// <param name="table">DataTable
		/// </param>
		public static void DataTableToCSV(DataTable table, System.IO.FileInfo file)
		{
			char QUOTE = '"';
			StreamWriter stream = new StreamWriter(file.FullName, false);
			int count = table.Columns.Count;
			int i = 0;
			for (i = 0; i < count; i++)
			{
				stream.Write("" + QUOTE + table.Columns[i] + QUOTE);
				if (i < count - 1)
				{
					stream.Write(",");
				}
			}
			stream.Write(stream.NewLine);
			// Now write all the rows.
			System.Collections.IEnumerator e = table.Rows.GetEnumerator();
			while (e.MoveNext())
			{
				DataRow row = (DataRow) e.Current;
				for (i = 0; i < count; i++)
				{
					if (!System.Convert.IsDBNull(row[i]))
					{
						stream.Write("" + QUOTE + row[i].ToString().Replace("" + QUOTE, "" + QUOTE + QUOTE) + QUOTE);
					}
					if (i < count - 1)
					{
						stream.Write(",");
					}
				}
				stream.Write(stream.NewLine);
			}
			stream.Close();
		}
		
		/// <summary></summary>
		/// <param name="fileName">which contains the date in the following format yyyyMMdd
		/// </param>
		/// <returns>a date representing the extracted date
		/// </returns>
		public static System.DateTime getDateFromFileName(System.String fileName)
		{
			System.DateTime date;
			StringTokenizer tokens = new StringTokenizer(fileName, ".");
			System.String dateString = tokens.NextToken();
			date = System.DateTime.ParseExact(dateString, "yyyyMMdd", null);
			System.Console.WriteLine(date.ToString());
			return date;
		}
	}
}
