/*
 * Converts byte arrays to and from text with two lowercase hex digits per byte, optionally
 * wrapping the bytes first in a single-entry in-memory ZIP archive. The plain
 * encodeBuffer/decodeBuffer pair is the base layer. The file overloads,
 * zipAndEncodeBuffer/decodeUnzipBuffer and getDecodedObject are built on it, so text from one
 * encoder must go back through its matching decoder. Hashtable helpers serialize a table to bytes
 * or read one from a file through SupportClass. Most failures return null, while the ZIP methods
 * throw SystemException.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

using ICSharpCode.SharpZipLib.Zip; 

namespace WelbeTix
{
	/// <summary>
	/// 00 - 0
	/// 01 - 1
	/// 02 - 2
	/// 03 - 3
	/// 04 - 4
	/// 05 - 5
	/// 06 - 6
	/// 07 - 7
	/// 08 - 8
	/// 09 - 9
	/// 0A - A
	/// 0B - B
	/// 0C - C
	/// 0D - D
	/// 0E - E
	/// 0F - F
	/// </summary>
	public class CS16Coder
	{
		/// <summary> Encodes the sequence of bytes to a String which as a 2bytes
		/// for each byte.
		/// 
		/// </summary>
		/// <param name="">aBuffer
		/// </param>
		public static System.String encodeBuffer(System.SByte[] bytes)
		{
			StringBuilder ret = new StringBuilder();
			int index = 0;
			while (index < bytes.Length)
			{
				// Masking with 0xFF maps a negative sbyte into 0–255, so -1 becomes 255 and
				// encodes as "ff". Convert.ToString with base 16 gives lowercase digits, the only
				// letters stringToInt reads.
				int v = bytes[index] & 0xFF;
				System.String digit = System.Convert.ToString(v, 16);
				// Values below 16 give one digit, e.g. 10 gives "a", so a leading zero keeps every
				// byte at exactly two characters and lets decoding work by position.
				if (digit.Length == 1)
				{
					digit = "0" + digit;
				}
				ret.Append(digit);
				index++;
			}
			return ret.ToString();
		}

		/// <summary> Decodes the 16 character long string into a byte array.
		/// Ignores erroneous characters. The return byte array will be
		/// stringSize*1/2.
		/// 
		/// </summary>
		/// <param name="">string
		/// </param>
		/// <returns> byteArray
		/// </returns>
		public static System.SByte[] decodeBuffer(System.String aString)
		{
			// Integer division drops a trailing odd character, and an empty string gives an empty
			// array.
			System.SByte[] retByte = new System.SByte[aString.Length / 2];

			for (int i = 0; i < (aString.Length / 2); i++)
			{
				// The high digit is multiplied by 16 and the low digit added. For example, with
				// "ff", 240 wraps to -16 as an sbyte, and adding 15 gives -1, the bit pattern
				// 0xFF.
				retByte[i] = (sbyte) (16 * stringToInt(aString[2 * i]));
				retByte[i] = (sbyte) (retByte[i] + stringToInt(aString[2 * i + 1]));
				retByte[i] = (sbyte) (retByte[i] & 255);
			}
			return retByte;
		}
		/// <summary> Encodes a input file to a 16bit hex string intended to be output.
		/// 
		/// </summary>
		/// <param name="">aFile
		/// </param>
		public static System.String encodeBuffer(System.IO.FileInfo aFile)
		{
			System.IO.FileStream aInput;
			System.SByte[] bytes;
			try
			{

				// Reads the whole file into memory, so its length must fit in an int. If nothing
				// exists at the path, the method falls through to return null.
				if (System.IO.File.Exists(aFile.FullName) || System.IO.Directory.Exists(aFile.FullName))
				{
					aInput = SupportClass.RandomAccessFileSupport.CreateRandomAccessFile(aFile, "r");
					bytes = new System.SByte[(int) aInput.Length];
					SupportClass.ReadInput(aInput, ref bytes, 0, bytes.Length);
					aInput.Close();
				    return CS16Coder.encodeBuffer(bytes);
				}
			}
			catch (System.IO.IOException ex)
			{
			    SupportClass.WriteStackTrace(ex, Console.Error);
			}
		    return null;
		}
		/// <summary> Given the encoded 16 character string it decodes the string and writes
		/// it into an output file.
		/// 
		/// </summary>
		/// <param name="">aString
		/// </param>
		/// <param name="">aFile
		/// </param>
		public static System.SByte[] decodeBuffer(System.String aString, System.IO.FileInfo aFile)
		{
			try
			{
				// Mode "rw" opens or creates the file. SetLength then trims any tail left from
				// longer earlier content, so the file holds exactly the decoded bytes.
				System.IO.FileStream data = SupportClass.RandomAccessFileSupport.CreateRandomAccessFile(aFile, "rw");
				sbyte[] filedata = decodeBuffer(aString);
				SupportClass.RandomAccessFileSupport.WriteRandomFile(filedata, data);
				data.SetLength(filedata.Length);
				data.Close();
				return filedata;
			}
			catch (System.IO.IOException e)
			{
				SupportClass.WriteStackTrace(e, Console.Error);
			}
		    return null;
		}
        /// <summary>
        /// Maps a lowercase hex digit to its value. Any other character, uppercase letters
        /// included, yields 15 instead of an error.
        /// </summary>
        private static int stringToInt(char c)
        {
            switch (c)
            {
                case '0':
                    return 0;

                case '1':
                    return 1;

                case '2':
                    return 2;

                case '3':
                    return 3;

                case '4':
                    return 4;

                case '5':
                    return 5;

                case '6':
                    return 6;

                case '7':
                    return 7;

                case '8':
                    return 8;

                case '9':
                    return 9;

                case 'a':
                    return 10;

                case 'b':
                    return 11;

                case 'c':
                    return 12;

                case 'd':
                    return 13;

                case 'e':
                    return 14;

                case 'f':
                    return 15;

            }
            return 15;
        }
		public static System.String zipAndEncodeBuffer(System.SByte[] bytes)
		{
			MemoryStream fos = new MemoryStream();
			// The data goes into one entry named "NAME", and decodeUnzipBuffer reads back only the
			// first entry, whatever its name.
			ZipEntry ze = new ZipEntry("NAME");
			ZipOutputStream zos = new ZipOutputStream(fos);
			try{
				zos.PutNextEntry(ze);
				zos.Write(SupportClass.ToByteArray(bytes), 0, bytes.Length);
				zos.Flush();
				// Closing finishes the archive before fos.ToArray copies it. ToArray still works
				// on a closed MemoryStream.
				zos.Close();
			}
			catch(System.Exception)
			{
				throw new System.SystemException("Unable to zip Data");
			}
			return CS16Coder.encodeBuffer(SupportClass.ToSByteArray(fos.ToArray()));
		}
		public static System.SByte[] decodeUnzipBuffer(System.String data)
		{
			try
			{
				ZipInputStream zis = new ZipInputStream(new MemoryStream(SupportClass.ToByteArray(CS16Coder.decodeBuffer(data))));
				MemoryStream baos = new MemoryStream();
				int inByte = 0;
				// GetNextEntry positions the stream at the first entry's data. ReadByte returns -1
				// at that entry's end, so later entries are never read.
				ZipEntry ze = zis.GetNextEntry();
				while ((inByte = zis.ReadByte()) != - 1)
				{
					baos.WriteByte((System.Byte) inByte);
				}
				zis.Close();
				return SupportClass.ToSByteArray(baos.ToArray());
			}
			catch (System.Exception)
			{
				// Any failure, including malformed hex or ZIP data, becomes a SystemException, and
				// the original exception is dropped.
				throw new System.SystemException("Unable to zip Data");
			}
		}
		public static System.SByte[] hashToBytes(System.Collections.Hashtable hash)
		{
			try
			{
				MemoryStream fos = new MemoryStream();
				System.IO.BinaryWriter oos = new System.IO.BinaryWriter(fos);
				// The result is raw serialized bytes, neither zipped nor hex-encoded. Any
				// exception yields null.
				SupportClass.Serialize(oos, hash);
				oos.Flush();
				System.SByte[] bytearray = SupportClass.ToSByteArray(fos.ToArray());
				oos.Close();
				fos.Close();
				return bytearray;
			}
			catch (System.Exception)
			{	
			}
		    return null;
		}
		public static System.Object getDecodedObject(System.String encodedData)
		{
			try
			{
				// Expects zipAndEncodeBuffer's text form: it is hex-decoded, unzipped, then
				// deserialized. Errors go to standard error and return null.
				System.SByte[] bytes = decodeUnzipBuffer(encodedData);
				System.IO.BinaryReader ois = new System.IO.BinaryReader(new System.IO.MemoryStream(SupportClass.ToByteArray(bytes)));
				System.Object obj = SupportClass.Deserialize(ois);
				return obj;
			}
			catch (System.Exception e)
			{
				SupportClass.WriteStackTrace(e, Console.Error);
			    return null;
			}
		}
		public static System.Collections.Hashtable readHashTable(System.IO.FileInfo file)
		{
			System.IO.BinaryReader ois = null;
			try
			{
				ois = new System.IO.BinaryReader(new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
				// A file holding anything but a Hashtable fails the cast and, like every other
				// error, returns null. The finally block closes the reader in each case.
				Hashtable hash = (Hashtable) SupportClass.Deserialize(ois);
				return hash;
			}
			catch (System.Exception)
			{	
			}
			finally
			{
				if (ois != null)
					ois.Close();
			}
		    return null;
		}
		[STAThread]
		public static void  Main(System.String[] arg)
		{

			string str1 = "SDSDS";

            // Round-trips str1 through plain hex and then through zip-plus-hex, printing the
            // recovered text each time.
            System.Console.Out.WriteLine(
                new String(
                SupportClass.ToCharArray(SupportClass.ToByteArray(decodeBuffer(encodeBuffer(SupportClass.ToSByteArray(SupportClass.ToByteArray(str1))))))));

            System.Console.Out.WriteLine(new String(
                SupportClass.ToCharArray(SupportClass.ToByteArray(decodeUnzipBuffer(zipAndEncodeBuffer(SupportClass.ToSByteArray(SupportClass.ToByteArray(str1))))))));

		}
	}
}
