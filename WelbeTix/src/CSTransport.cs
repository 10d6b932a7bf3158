/*
 * Sends a command to a remote web application over HTTP and wraps the reply in a CSResponse. The
 * payload is compressed and encoded by CS16Coder, then split into parts of at most maxStringLen
 * characters. A session ID is read once from a setup page and placed in the URL of every part.
 * Each part is posted in turn, and only the last reply is decoded. The isNew flag picks both the
 * payload source and how that reply is decoded, so the two sides always match.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Web;

namespace WelbeTix
{
	public class CSTransport
	{
		/// <summary>
		/// Returns a response built from the last part's reply; earlier replies are read but
		/// discarded.
		/// </summary>
		public static CSResponse sendCommand(System.String urlAddress, System.String applicationName, System.String portNumber, CSCommand command, bool isNew)
		{
			System.String zippedString = null;
			if (!isNew)
			{
				zippedString = CS16Coder.zipAndEncodeBuffer(CS16Coder.hashToBytes(command.Hash));
			}
			else
			{
				zippedString = CS16Coder.zipAndEncodeBuffer(SupportClass.ToSByteArray(command.Serilize));
			}
			// Each element of the returned list becomes the FILE_CONTENT of one POST, so the part
			// count depends on maxStringLen (24000 unless changed).
			ArrayList stringsVector = CSUtils.getPartVectorForString(zippedString, maxStringLen);
			
			System.String pageContent = null;
			// Fetched once before the loop; every part must be sent under this same session.
			System.String sessionID = CSTransport.sessionID(urlAddress + ":" + portNumber + "/scripts/WebObjects.exe/" + applicationName + ".woa/-/CPPolComand.wo");
			
			System.Console.Out.WriteLine("SessionID:" + sessionID);
			
			try
			{
				for (int i = 0; i < stringsVector.Count; i++)
				{
					// The URL uses the zero-based index while the body's PART_INDEX is one-based,
					// e.g. the second part posts to ".../wo/<sessionID>/1.0.3" with PART_INDEX=2.
					System.Uri url = new System.Uri(urlAddress + ":" + portNumber + "/scripts/WebObjects.exe/" + applicationName + ".woa/wo/" + sessionID + "/" + i + ".0.3");
					
					HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
					
					SupportClass.URLConnectionSupport.SetRequestProperty(request, "METHOD ", "POST");
					
					System.IO.StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream());
					
					writer.Write("&TOTAL_PART=" + stringsVector.Count);
					writer.Write("&PART_INDEX=" + (i + 1));
					writer.Write("&FILE_CONTENT=" + HttpUtility.UrlDecode((System.String)stringsVector[i]));
					writer.Write("&SUBMIT_FILE=submit");
					// Close flushes the buffered form body into the request stream, which must
					// happen before GetResponse.
					writer.Close();
					// Overwritten on each pass, so after the loop it holds only the final part's
					// reply.
					pageContent = CSUtils.stringValueFromStream(request.GetResponse().GetResponseStream());
				}
			}
			catch (System.Exception)
			{
				// A failure in any part replaces the original exception with one that carries only
				// the base URL.
				System.Console.Out.WriteLine("Exception encountered before getting a response from the ERS App");
				throw new System.SystemException("Unable to Connect" + urlAddress);
			}
			
			if (!isNew)
			{
				// Missing OK or DATA keys give null from the Hashtable indexer, and the casts then
				// pass null through to CSResponse.
				System.Collections.Hashtable outputData = (System.Collections.Hashtable)CS16Coder.getDecodedObject(pageContent);
				CSResponse returnResponse = new CSResponse((System.String)outputData[CSName.OK], (System.Collections.Hashtable)outputData[CSName.DATA]);
				
				System.Console.Out.WriteLine("Got Response");
				return returnResponse;
			}
			else
			{
				pageContent = new String(SupportClass.ToCharArray(SupportClass.ToByteArray(CS16Coder.decodeUnzipBuffer(pageContent))));
				
				CSResponse returnResponse = new CSResponse(pageContent);
				
				System.Console.Out.WriteLine("Got Response");
				return returnResponse;
			}
		}
		
		/// <summary>
		/// Reads the page one byte at a time, turning each byte into one char, and returns the text
		/// between the first two tilde markers. For example, "ab&lt;marker&gt;XYZ&lt;marker&gt;c"
		/// returns "XYZ".
		/// </summary>
		public static System.String sessionID(System.String url)
		{
			System.Text.StringBuilder contents = new System.Text.StringBuilder();
			try
			{
				System.IO.Stream inStream = System.Net.WebRequest.Create(new System.Uri(url)).GetResponse().GetResponseStream();
				
				int ch;
				while ((ch = inStream.ReadByte()) != - 1)
					contents.Append((char)ch);
				inStream.Close();
			}
			catch (System.Exception)
			{
				// After a failed request the method does not retry; it goes on with whatever text
				// was read, and an empty page then ends in "SessionID not found".
				System.Console.Out.WriteLine("Application not listening at " + url + " so waiting for 5 minutes");
				try
				{
					System.Threading.Thread.Sleep(new System.TimeSpan(10));
				}
				catch (System.Threading.ThreadInterruptedException e1)
				{
                    SupportClass.WriteStackTrace(e1, Console.Error);
				}
			}
			
			System.String txt = contents.ToString();
			
			if (txt == null)
				throw new System.SystemException(" Empty html Text ");
			
			int start = txt.IndexOf("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
			if (start < 0)
				throw new System.SystemException(" SessionID not found " + txt);
			
			// Drops everything through the first marker, so the next search finds the closing
			// marker.
			txt = txt.Substring(start + "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~".Length, (txt.Length) - (start + "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~".Length));
			start = txt.IndexOf("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
			if (start < 0)
				throw new System.SystemException(" SessionID not found " + txt);
			
			return txt.Substring(0, start);
		}
		/// <summary>
		/// Public and static, so changing it alters part sizes for all later calls.
		/// </summary>
		public static int maxStringLen = 24000;
	}
}
