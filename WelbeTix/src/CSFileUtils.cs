using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelbeTix
{
	public class CSFileUtils
	{
		
		/// <summary> Write a string to a file as an Ascii Byte File.
		///</summary>
		/// <param name="file">file to which to write the string
		/// </param>
		/// <param name="data">String to write to a file
		///</param>
		public static void  writeFile(FileInfo file, System.String data)
		{
			System.IO.FileStream io = new System.IO.FileStream(file.FullName, System.IO.FileMode.Create);
			byte[] bytes = SupportClass.ToByteArray(data);
			io.Write(bytes, 0, bytes.Length);
			io.Flush();
			io.Close();
		}
		
		/// <summary> Write a byte array to a file. 
		///</summary>
		/// <param name="file">file to which to write the bytes
		/// </param>
		/// <param name="byteArray">bytes to write to a file
		///</param>
		public static void  writeFile(FileInfo file, byte[] byteArray)
		{
			System.IO.FileStream io = new System.IO.FileStream(file.FullName, System.IO.FileMode.Create);
			io.Write(byteArray, 0, byteArray.Length);
			io.Flush();
			io.Close();
		}
		
		/// <summary> Write a byte array to a file. 
		///</summary>
		/// <param name="file">file to which to write the bytes
		/// </param>
		/// <param name="sbyteArray">bytes to write to a file
		///</param>
		public static void  writeFile(FileInfo file, sbyte[] sbyteArray)
		{
			System.IO.FileStream io = new System.IO.FileStream(file.FullName, System.IO.FileMode.Create);
			byte[] bytes = SupportClass.ToByteArray(sbyteArray);
			io.Write(bytes, 0, bytes.Length);
			io.Flush();
			io.Close();
		}
		
		/// <summary> Given a file returns a list of
		/// lines as an ArrayList.
		///</summary>
		/// <param name="file">used to parse contents of file
		/// </param>
		/// <returns> object signifying lines of the file object
		///</returns>
		public static System.Collections.ArrayList getLinesForFile(FileInfo file)
		{
			System.Collections.ArrayList aList = new System.Collections.ArrayList();
			System.IO.FileStream fs = new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader br = new System.IO.StreamReader(fs);
			System.String line;
			while ((line = br.ReadLine()) != null)
			{
				aList.Add(line);
			}
			fs.Close();
			br.Close();
			return aList;
		}
		
		/// <summary> Method Returns the file's contents in sbyte representation.
		///</summary>
		/// <param name="file">file object comprising the name of the file to be converted to a sbyte[]
		///</param>
		/// <returns> byte array representation of the file input as a parameter
		///</returns>
		public static sbyte[] getFileData(FileInfo file)
		{
			sbyte[] data = null;
			System.IO.MemoryStream outStream = new System.IO.MemoryStream();
			int inByte = 0;
			System.IO.FileStream io = new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			while ((inByte = io.ReadByte()) != - 1)
			{
				outStream.WriteByte((byte) inByte);
			}
			io.Close();
			outStream.Flush();
			data = SupportClass.ToSByteArray(outStream.ToArray());
			return data;
		}
		
		/// <summary> Writes the hash table to the file.</summary>
		public static void  writeHashTableToFile(FileInfo file, System.Collections.Hashtable hash)
		{
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(file.FullName, System.IO.FileMode.Create));
			SupportClass.Serialize(writer, hash);
			writer.Flush();
			writer.Close();
		}
		
		/// <summary> Reads a hash table from the file; returns null if it can not be read.</summary>
		public static System.Collections.Hashtable readHashTable(FileInfo file)
		{
			System.IO.BinaryReader input = null;
			try
			{
				input = new System.IO.BinaryReader(new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
				System.Collections.Hashtable hash = (System.Collections.Hashtable) SupportClass.Deserialize(input);
				return hash;
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine(e);
			}
			finally
			{
				if (input != null)
					input.Close();
			}
			return null;
		}
	}
}
