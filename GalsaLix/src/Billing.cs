/*
 * Talks to a remote billing server to check, install, reinstall and uninstall a license, and to
 * list or add locations and fetch an API key. Each public call method writes its arguments into
 * apiHolding as "name=>value," pairs and then calls RunApiCall. RunApiCall encrypts every value
 * with Triple DES, hex-encodes and then Base64-encodes it into the query string, sends an HTTP GET
 * and reads an XML reply under an output element. Reply values are decoded in reverse and parsed
 * into the static ApiResults dictionary, which getParam reads afterwards. Identity values, the
 * debug switch and both dictionaries are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Xml;
using System.Management;

namespace GalsaLix
{
	public class Billing
	{
		// Result codes of CheckLicense/getLocations: 0 empty answer, 1 success, 2 no connection
		public enum RESPID { NULLAPIRESP = 0, OK = 1, INSTALLED = 3 }

		private System.Diagnostics.EventLog eventLog1 = new System.Diagnostics.EventLog();
		/// <summary>
		/// Each call method fills this just before RunApiCall, and parseParamsToHttp empties it, so
		/// it holds one call's arguments at a time, e.g. "soft=&gt;HulaPOS,".
		/// </summary>
		private string apiHolding = string.Empty;
		
		
		// Debug switch
		private static bool DebugMode = false; 
		
		//----------------------------------------------------------
		private static byte[] key = ASCIIEncoding.UTF8.GetBytes("KEY_PLACEHOLDER_24_BYTES");
		/// <summary>
		/// key and iv feed every Encrypt and Decrypt call, so the server must use the same key;
		/// because the cipher runs in ECB mode, the IV does not change the output.
		/// </summary>
		private static byte[] iv = ASCIIEncoding.UTF8.GetBytes("IV_PLACE");

		// Server address: appSettings key "BillingApiUrl" of the calling program's config file, else the built-in one
		private static string ApiUrl = System.Configuration.ConfigurationManager.AppSettings["BillingApiUrl"] ?? "https://api.billing-service.example/bapi/";

		/// <summary>
		/// Holds the last successful reply as name to decoded value; parseParams clears it first,
		/// so after a failed or unreachable call it still holds the previous reply.
		/// </summary>
		private static Dictionary<string, string> ApiResults = new Dictionary<string, string>();
		/// <summary>
		/// Names already added to the current request; used only to drop a repeated name, keeping
		/// its first value.
		/// </summary>
		private static Dictionary<string, string> HttpParams = new Dictionary<string, string>();

		/// <summary>
		/// The call methods take parameters with these same names, which hide the fields inside
		/// those methods; only names that are not parameters read the stored values.
		/// </summary>
		private static string SOFT_TYPE = "HulaPOS";
		private static string S_ID = "notImplemented";
		/// <summary>
		/// While this holds notFound, GetHID computes the hardware ID from WMI; any other value is
		/// returned as is.
		/// </summary>
		private static string H_ID = "notFound";
		private static string API_KEY = "notFound";
		private static string GALTENIX_ID = "";

		public string SetGaltenixID(string GaltenixId)
		{
			GALTENIX_ID = GaltenixId;
			Debug("Set Galtenix ID To: " + GALTENIX_ID);
			return GALTENIX_ID;
		}

		public string GetGaltenixID()
		{
			Debug("Retrieved Galtenix ID: " + GALTENIX_ID);
			return GALTENIX_ID;
		}
		public string SetApiKey(string Apikey)
		{
			API_KEY = Apikey;
			Debug("Set API key To: ********");
			return API_KEY;
		}

		public string GetApiKey()
		{
			Debug("Retrieved API key: ********");
			return API_KEY;
		}

		public string SetSoftType(string softType)
		{
			SOFT_TYPE = softType;
			Debug("Set Soft Type To: " + SOFT_TYPE);
			return SOFT_TYPE;
		}

		public string GetSoftType()
		{
			Debug("Retrieved Soft Type: " + SOFT_TYPE);
			return SOFT_TYPE;
		}

		public string SetSID(string serviceTag)
		{
			S_ID = serviceTag;
			Debug("Set Service Tag To: " + S_ID);
			return S_ID;
		}

		public string GetSID()
		{
			Debug("Retrieved Service Tag: " + S_ID);
			return S_ID;
		}

		public string SetHID(string nhid)
		{
			H_ID = nhid;
			// Drops every character above code 127, e.g. A, an accented e, then C gives "AC".
			H_ID = Regex.Replace(H_ID, @"[^\u0000-\u007F]", string.Empty);
			Debug("Set Hardware ID To: " + H_ID);
			return H_ID;
		}

		// GetHID -- Develops the hardware ID from the various hardware identifications
		//
		public string GetHID()
		{
			// The WMI lookups run only while H_ID has its initial value; the result is stored in
			// the static field, so later calls reuse it unless SetHID replaces it.
			if (H_ID == "notFound")
			{
				string pID = string.Empty;
				string dID = string.Empty;
				string mID = string.Empty;
				ManagementObjectCollection mbsList = null;
				ManagementObjectSearcher mbs = new ManagementObjectSearcher("Select ProcessorID From Win32_processor");
				mbsList = mbs.Get();
				// Only the first processor's ID is used; with no result pID stays empty.
				foreach (ManagementObject mo in mbsList)
				{
					pID = mo["ProcessorID"].ToString();
					break;
				}
				ManagementObject dsk = new ManagementObject(@"win32_logicaldisk.deviceid=""C:""");
				dsk.Get();
				dID = dsk["VolumeSerialNumber"].ToString();
				mbsList = null;
				mbs = new ManagementObjectSearcher("Select SerialNumber From Win32_BaseBoard");
				mbsList = mbs.Get();
				foreach (ManagementObject mo in mbsList)
				{
					mID = mo["SerialNumber"].ToString();
					break;
				}
				// A board serial of the text None falls back to the first physical media serial.
				if (mID == "None")
				{
					mbsList = null;
					mbs = new ManagementObjectSearcher("Select SerialNumber From Win32_PhysicalMedia");
					mbsList = mbs.Get();
					foreach (ManagementObject mo in mbsList)
					{
						mID = mo["SerialNumber"].ToString();
						break;
					}
				}
				// Dashes are removed from each part and dots from the joined text. Example:
				// "AB-12", "CD-34" and "E.5" give "AB12CD34E5".
				string part1 = pID.Replace("-", "");
				string part2 = dID.Replace("-", "");
				string part3 = mID.Replace("-", "");
				string Combined = part1 + part2 + part3;
				H_ID = Combined.Replace(".", "");
			}
			// Applied again so a value from either path, stored or computed, is ASCII-only.
			H_ID = Regex.Replace(H_ID, @"[^\u0000-\u007F]", string.Empty);
			Debug("Retrieved Hardware ID: " + H_ID);
			return H_ID;
		}

		public string getParam(string whichParam)
		{
			string returnValue = "";
			// An absent name returns the four-letter text null, not a null reference.
			if (ApiResults.TryGetValue(whichParam, out returnValue))
				return returnValue;
			else
				return "null";
		}

		public Int16 CheckLicense(string GALTENIX_ID, string S_ID, string SOFT_TYPE, string H_ID)
		{
			string callResult;
			// H_ID here is the parameter; "0" or "notFound" replaces it with the computed ID.
			// API_KEY is not a parameter, so the stored key is sent.
			if (H_ID == "0" || H_ID == "notFound")
			{
				H_ID = GetHID();
			}
			apiHolding = string.Empty;
			apiHolding = "apikey=>" + API_KEY + ",hid=>" + H_ID + ",sysid=>" + S_ID + ",altaid=>" + GALTENIX_ID + ",soft=>" + SOFT_TYPE + ",";
			callResult = RunApiCall("CheckLicense");
			// On success, the result is the server's success value as Int16; failure (an empty
			// reply) gives 0 and noconnection (any exception) gives 2. Example: a success field
			// decoding to 1 returns 1.
			if (callResult == "success")
			{
				Debug("Check License returned :" + Convert.ToInt16(getParam("success")));
				return Convert.ToInt16(getParam("success"));
			}
			else if (callResult == "failure")
			{
				Debug("Check License returned :" + Convert.ToInt16(0));
				return Convert.ToInt16(0);
			}
			else
			{
				Debug("Check License returned :" + Convert.ToInt16(2));
				return Convert.ToInt16(2);
			}
		}

		public Int16 doInstall(string GALTENIX_ID, string SOFT_TYPE, string H_ID, string L_ID)
		{
			string callResult;
			if (H_ID == "0" || H_ID == "notFound")
			{
				H_ID = GetHID();
			}
			apiHolding = string.Empty;
			apiHolding = "apikey=>" + API_KEY + ",hid=>" + H_ID + ",altaid=>" + GALTENIX_ID + ",soft=>" + SOFT_TYPE + ",locid=>" + L_ID + ",";
			callResult = RunApiCall("doInstall");
			// Unlike CheckLicense, a successful call returns 1 whatever the reply contains.
			if (callResult == "success")
			{
				Debug("Installation returned :" + Convert.ToInt16(1));
				return Convert.ToInt16(1);
			}
			else if (callResult == "failure")
			{
				Debug("Installation returned :" + Convert.ToInt16(0));
				return Convert.ToInt16(0);
			}
			else
			{
				Debug("Installation returned :" + Convert.ToInt16(2));
				return Convert.ToInt16(2);
			}
		}

		public Int16 getLocations(string GALTENIX_ID, string SOFT_TYPE, string API_KEY)
		{
			string callResult;
			apiHolding = string.Empty;
			// API_KEY here is the parameter, not the stored key.
			apiHolding = "apikey=>" + API_KEY + ",altaid=>" + GALTENIX_ID + ",soft=>" + SOFT_TYPE + ",";
			callResult = RunApiCall("GetLocations");
			if (callResult == "success")
			{
				Debug("Get Locations returned :" + Convert.ToInt16(getParam("success")));
				return Convert.ToInt16(getParam("success"));
			}
			else if (callResult == "failure")
			{
				Debug("Get Locations returned :" + Convert.ToInt16(0));
				return Convert.ToInt16(0);
			}
			else
			{
				Debug("Get Locations returned :" + Convert.ToInt16(2));
				return Convert.ToInt16(2);
			}
		}


		public string addLocation(string GALTENIX_ID, string API_KEY, string locName)
		{
			string callResult;
			apiHolding = string.Empty;
			apiHolding = "apikey=>" + API_KEY + ",altaid=>" + GALTENIX_ID + ",locname=>" + locName + ",";
			callResult = RunApiCall("AddLocation");
			if (callResult == "success")
			{
				Debug("Add Location returned :" + getParam("success"));
				// The success field is returned as text, unconverted; failure and no connection
				// return "0" and "2".
				return getParam("success");
			}
			else if (callResult == "failure")
			{
				Debug("Add Location returned :" + Convert.ToInt16(0));
				return "0";
			}
			else
			{
				Debug("Add Location returned :" + Convert.ToInt16(2));
				return "2";
			}
		}

		public Int16 UnInstall(string GALTENIX_ID, string SOFT_TYPE, string API_KEY, string S_ID)
		{
			string callResult;
			apiHolding = string.Empty;
			// H_ID is not a parameter here, so the stored hardware ID is sent without the notFound
			// check that CheckLicense does.
			apiHolding = "apikey=>" + API_KEY + ",altaid=>" + GALTENIX_ID + ",sysid=>" + S_ID + ",soft=>" + SOFT_TYPE + ",hid=>" + H_ID + ",";
			callResult = RunApiCall("UnInstall");
			// Any reply with content counts as 1; failure and no connection both return 0.
			if (callResult == "success")
			{
				Debug("Un-Install returned :" + getParam("status"));
				return Convert.ToInt16(1);
			}
			else
			{
				Debug("Un-Install returned :" + Convert.ToInt16(0));
				return Convert.ToInt16(0);
			}
		}

		public string getAPIkey(string GALTENIX_ID, string GaltenixPass)
		{
			string callResult;
			apiHolding = string.Empty;
			apiHolding = "altaid=>" + GALTENIX_ID + ",pass=>" + GaltenixPass + ",";
			callResult = RunApiCall("GetAPIkey");
			if (callResult == "success")
			{
				Debug("getAPIkey returned :********");
				// An empty reply or no connection returns an empty string.
				return getParam("apikey");
			}
			else
			{
				Debug("getAPIkey returned :" + Convert.ToInt16(0));
				return "";
			}
		}

		public Int16 ReInstall(string GALTENIX_ID, string SOFT_TYPE, string API_KEY, string S_ID)
		{
			string callResult;
			apiHolding = string.Empty;
			apiHolding = "apikey=>" + API_KEY + ",altaid=>" + GALTENIX_ID + ",sysid=>" + S_ID + ",soft=>" + SOFT_TYPE + ",hid=>" + H_ID + ",";
			callResult = RunApiCall("ReInstall");
			if (callResult == "success")
			{
				Debug("Re-Install returned :" + getParam("status"));
				// Returns the reply's success field, while the debug line prints status.
				return Convert.ToInt16(getParam("success"));
			}
			else
			{
				Debug("Re-Install returned :" + Convert.ToInt16(0));
				return Convert.ToInt16(0);
			}
		}

		// RunApiCall -- Process the input call from the system
		//
		private string RunApiCall(string Func)
		{//==============================================================
			try
			{
				// The URL is ApiUrl, then ?f= and &time= carrying the encoded function name and
				// local time, then one &name=value per pair. The time is day/month/year, a dash,
				// then 12-hour hours:minutes with the AM/PM designator.
				XmlNode myNode = getXML(ApiUrl + "?f=" + EncodeTo64(Func) + "&time=" + EncodeTo64(DateTime.Now.ToString("dd/MM/yyyy-hh:mmtt")) + parseParamsToHttp(apiHolding));
				// When getXML finds no output root, myNode is null and the next lines throw, so
				// the call ends as noconnection.
				XmlNodeReader myReader = new XmlNodeReader(myNode);
				int cNum = myNode.ChildNodes.Count;
				string returnValue = string.Empty;
				// Walks the reply in document order. Each element other than output adds its name
				// and =>, and each text node adds its decoded, trimmed value and a comma. Example:
				// a success element whose text decodes to 1 gives "success=>1,".
				while (myReader.Read())
				{
					switch (myReader.NodeType)
					{
						case XmlNodeType.Element:
							if (myReader.Name != "output")
								returnValue += myReader.Name + "=>";
							break;
						case XmlNodeType.Text:
							returnValue += DecodeFrom64(myReader.Value).Trim() + ",";
							break;
					}
				}
				// Empty means the reply had no elements or text under output.
				if (returnValue != string.Empty) {
					Debug("API Call was successful:" + returnValue);
					parseParams(returnValue);
					return "success";
				} else {
					Debug("API Call failed");
					return "failure";
				}
			}
			catch (Exception ex)
			{
				// Any exception, whether from the network, XML parsing, Base64, hex or decryption,
				// is reported as noconnection.
				Debug("Error: " + ex);
				return "noconnection";
			}
		}

		// parseParamsToHttp - Put list of parameters into a http variable format
		//
		private string parseParamsToHttp(string input = "")
		{
			// The argument already holds the text, so clearing apiHolding leaves the next call to
			// start from empty.
			apiHolding = "";
			HttpParams.Clear();
			string returnString = "";
			// Each "name=>value," pair adds one capture to group 2 (the name) and one to group 4
			// (the value) at the same index. The pattern is anchored at the start, so input that
			// does not begin with a pair sends no parameters.
			string strRegex = @"^((\w+(\s+\w+)*)=>(([a-zA-Z0-9\\~\\!\\@\\#\\$\\%\\^\\&amp;\\*\\(\\)_\\-\\=\\+\\\\\\/\\?\\.\\:\\;\\'\\,]|[a-zA-Z0-9\s+])*),)+";
			Match operations = Regex.Match(input, @strRegex);
			if (operations.Success)
			{
				for (int i = 0; i < operations.Groups[2].Captures.Count; i++)
				{
					if (!HttpParams.ContainsKey(operations.Groups[2].Captures[i].Value))
					{
						// Each value is encrypted and encoded like the function name; a repeated
						// name keeps its first value.
						returnString = returnString + "&" + operations.Groups[2].Captures[i].Value + "=" + EncodeTo64(operations.Groups[4].Captures[i].Value);
						HttpParams.Add(operations.Groups[2].Captures[i].Value, operations.Groups[4].Captures[i].Value);
					}
				}
			}
			return returnString;
		}

		// parseParams - Put list of parameters into a dictionary
		//
		private void parseParams(string input = "")
		{
			ApiResults.Clear();
			// This is the same pattern as parseParamsToHttp's, except that its last character
			// class also accepts a hyphen.
			string strRegex = @"^((\w+(\s+\w+)*)=>(([a-zA-Z0-9\\~\\!\\@\\#\\$\\%\\^\\&amp;\\*\\(\\)_\\-\\=\\+\\\\\\/\\?\\.\\:\\;\\'\\,]|[a-zA-Z0-9-\s+])*),)+";
			Match operations = Regex.Match(input, @strRegex);
			if (operations.Success)
			{
				for (int i = 0; i < operations.Groups[2].Captures.Count; i++)
				{
					if (!ApiResults.ContainsKey(operations.Groups[2].Captures[i].Value))
					{
						// The first occurrence of a repeated name wins.
						ApiResults.Add(operations.Groups[2].Captures[i].Value, operations.Groups[4].Captures[i].Value);
					}
				}
			}
		}

		// Getxml - Read from the http channel using an xml reader
		//
		private XmlNode getXML(string url)
		{
			Debug("in getXML calling: " + url);
			HttpWebRequest request;
			HttpWebResponse response;
			Stream responseStream;
			XmlDocument xmlDoc = new XmlDocument();
			request = (HttpWebRequest) HttpWebRequest.Create(url);
			response = (HttpWebResponse)request.GetResponse();
			responseStream = response.GetResponseStream();
			xmlDoc.Load(responseStream);
			responseStream.Close();
			// From the document, "output" selects only a root element of that name; any other root
			// gives null.
			return xmlDoc.SelectSingleNode("output");
		}

		// EncodeTo64 -- encode a string to base64 signature
		//
		private static string EncodeTo64(string toEncode)
		{//=================================================
			// The text is encrypted, written as uppercase hex, and that hex is Base64-encoded.
			// Example: a 2-byte value pads to one 8-byte block, which gives 16 hex characters and
			// then 24 Base64 characters.
			toEncode = Encrypt(toEncode);
			byte[] toEncodeAsBytes
			= System.Text.ASCIIEncoding.ASCII.GetBytes(toEncode);
			string returnValue
			  = System.Convert.ToBase64String(toEncodeAsBytes);
			return returnValue;
		}

		// DecodeFrom64 -- decodes base64 to a string
		//
		private static string DecodeFrom64(string encodedData)
		{//==========================================
			// Reverses EncodeTo64; NUL characters left by the zero padding are trimmed from both
			// ends.
			byte[] encodedDataAsBytes	= System.Convert.FromBase64String(encodedData);
			string returnValue	= System.Text.ASCIIEncoding.ASCII.GetString(encodedDataAsBytes);
			returnValue = Decrypt(returnValue);
			char[] rem = {(char) 0};
			return returnValue.Trim(rem);

		}

		// Encrypt -- encrypt a string using Triple DES
		//
		private static string Encrypt(string Data)
		{//======================================
			byte[] inBuf = System.Text.UTF8Encoding.UTF8.GetBytes(Data);
			byte[] outBuf = new byte[0];

			TripleDES Algorithm = TripleDES.Create();
			Algorithm.IV = iv;
			Algorithm.Key = key;
			Algorithm.Mode = CipherMode.ECB;
			// Zero padding fills the last 8-byte block with zeros; Decrypt keeps them, and
			// DecodeFrom64 trims them.
			Algorithm.Padding = PaddingMode.Zeros;
			ICryptoTransform Encryptor = Algorithm.CreateEncryptor();

			outBuf = Encryptor.TransformFinalBlock(inBuf, 0, inBuf.Length);
			string EncData = BitConverter.ToString(outBuf);
			return EncData.Replace("-", "");
		}

		// Decrypt -- decrypt a string using Triple DES
		//
		//======================================
		private static string Decrypt(string Data)
		{

			int cnt = Data.Length;
			// Two hex characters make one byte, e.g. "0A1B" gives bytes 10 and 27.
			byte[] inBuf = new byte[cnt / 2];
			byte[] outBuf = new byte[0];

			int i = 0;
			while (i < cnt)
			{
				inBuf[i / 2] = Convert.ToByte(Data.Substring(i, 2), 16);
				i += 2;
			}

			TripleDES Algorithm = TripleDES.Create();
			Algorithm.IV = iv;
			Algorithm.Key = key;
			Algorithm.Mode = CipherMode.ECB;
			Algorithm.Padding = PaddingMode.Zeros;
			ICryptoTransform Decryptor = Algorithm.CreateDecryptor();

			outBuf = Decryptor.TransformFinalBlock(inBuf, 0, inBuf.Length);

			return UTF8Encoding.UTF8.GetString(outBuf);
		}
		/// ==============================================
		///	 <summary>		check to see if debug is turned on
		/// </summary>
		//=======================================
		public bool isDebug()
		{
			return DebugMode;
		}
		/// ==============================================
		///	 <summary>		turn debug output on
		/// </summary>
		//=======================================
		public void turnOnDebug()
		{
			DebugMode = true;
		}
		/// ==============================================
		///	 <summary>		turn debug output off
		/// </summary>
		//=======================================
		public void turnOffDebug()
		{
			DebugMode = false;
		}
		/// ==============================================
		///	 <summary>		debug output
		/// </summary>
		//=======================================
		private void Debug(string input)
		{
			// With debug on, each message is printed and then waits for a console line, so every
			// call pauses until Enter is pressed.
			if (DebugMode)
			{
				Console.WriteLine(input);
				Console.ReadLine();
			}
		}
	}
}
