using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelbeTix
{
	/// <summary>
	/// The helpers that the converted Java classes of this library call in place of the Java
	/// library: Hashtable.put, byte conversions, stream reads, serialization, tokenizing,
	/// random access files and URL connection properties.
	/// </summary>
	public class SupportClass
	{
		/// <summary> Sets the value under the key and returns the value that was there before.</summary>
		public static object PutElement(IDictionary collection, object key, object newValue)
		{
			object element = collection[key];
			collection[key] = newValue;
			return element;
		}

		public static byte[] ToByteArray(sbyte[] sbyteArray)
		{
			byte[] byteArray = new byte[sbyteArray.Length];
			Buffer.BlockCopy(sbyteArray, 0, byteArray, 0, sbyteArray.Length);
			return byteArray;
		}

		/// <summary> One byte per character, its low eight bits.</summary>
		public static byte[] ToByteArray(string sourceString)
		{
			byte[] byteArray = new byte[sourceString.Length];
			for (int index = 0; index < sourceString.Length; index++)
				byteArray[index] = (byte) sourceString[index];
			return byteArray;
		}

		public static sbyte[] ToSByteArray(byte[] byteArray)
		{
			sbyte[] sbyteArray = new sbyte[byteArray.Length];
			Buffer.BlockCopy(byteArray, 0, sbyteArray, 0, byteArray.Length);
			return sbyteArray;
		}

		public static sbyte[] ToSByteArray(string sourceString)
		{
			return ToSByteArray(ToByteArray(sourceString));
		}

		/// <summary> One character per byte.</summary>
		public static char[] ToCharArray(byte[] byteArray)
		{
			char[] charArray = new char[byteArray.Length];
			for (int index = 0; index < byteArray.Length; index++)
				charArray[index] = (char) byteArray[index];
			return charArray;
		}

		/// <summary> Reads up to count bytes into target from start; returns the count read, or -1 at the end.</summary>
		public static int ReadInput(Stream sourceStream, ref sbyte[] target, int start, int count)
		{
			if (target.Length == 0)
				return 0;
			byte[] receiver = new byte[target.Length];
			int bytesRead = sourceStream.Read(receiver, start, count);
			if (bytesRead == 0)
				return -1;
			for (int i = start; i < start + bytesRead; i++)
				target[i] = (sbyte) receiver[i];
			return bytesRead;
		}

		public static void WriteStackTrace(Exception throwable, TextWriter stream)
		{
			stream.Write(throwable.StackTrace);
			stream.Flush();
		}

		public static void Serialize(BinaryWriter binaryWriter, object objectToSend)
		{
			new BinaryFormatter().Serialize(binaryWriter.BaseStream, objectToSend);
		}

		public static object Deserialize(BinaryReader binaryReader)
		{
			return new BinaryFormatter().Deserialize(binaryReader.BaseStream);
		}

		/// <summary> The java.util.StringTokenizer form used by CSParser.</summary>
		public class Tokenizer : StringTokenizer
		{
			public Tokenizer(string source, string delimiters) : base(source, delimiters)
			{
			}
		}

		public class RandomAccessFileSupport
		{
			/// <summary> Java modes: "r" opens an existing file to read, "rw" opens or creates it to read and write.</summary>
			public static FileStream CreateRandomAccessFile(FileInfo fileName, string mode)
			{
				if (mode.CompareTo("r") == 0)
					return new FileStream(fileName.FullName, FileMode.Open, FileAccess.Read);
				if (mode.CompareTo("rw") == 0)
					return new FileStream(fileName.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				throw new ArgumentException("Invalid mode: " + mode);
			}

			public static void WriteRandomFile(sbyte[] sbyteArray, FileStream randomFile)
			{
				byte[] byteArray = ToByteArray(sbyteArray);
				randomFile.Write(byteArray, 0, byteArray.Length);
			}
		}

		public class URLConnectionSupport
		{
			/// <summary> The METHOD key sets the request method; any other key is sent as a header.</summary>
			public static void SetRequestProperty(HttpWebRequest connection, string key, string keyValue)
			{
				if (key.Trim().ToUpper() == "METHOD")
					connection.Method = keyValue;
				else
					connection.Headers.Set(key, keyValue);
			}
		}
	}
}
