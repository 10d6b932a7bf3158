// Stand-in for the remote "ERS" web application that WelbeTix.CSTransport talks to; the real
// application cannot be had here. It listens on 127.0.0.1 at the port given on its command line,
// serves a page with a new session id between the ~~~ markers for CSTransport.sessionID, takes the
// parts that sendCommand posts to .../wo/<session>/<i>.0.3 of a session it served (other sessions
// are refused), joins them when the last one arrives,
// decodes the command as CS16Coder encodes it and answers with an encoded response (OK and DATA)
// built from that command.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using WelbeTix;

namespace ErsServer
{
	public class Program
	{
		private const string MARK = "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~";
		private static Hashtable parts = new Hashtable();
		private static Hashtable sessions = new Hashtable();

		public static void Main(string[] args)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("ERS stand-in listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string reply;
				try
				{
					reply = context.Request.HttpMethod == "POST" ? TakePart(context.Request) : MARK + NewSession() + MARK;
				}
				catch (Exception e)
				{
					context.Response.StatusCode = 500;
					reply = e.Message;
				}
				byte[] body = Encoding.ASCII.GetBytes(reply);
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private static string NewSession()
		{
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = session;
			return session;
		}

		/// <summary> Keeps a posted part; the last part of a command gets the encoded response.</summary>
		private static string TakePart(HttpListenerRequest request)
		{
			Hashtable form = new Hashtable();
			foreach (string pair in new StreamReader(request.InputStream).ReadToEnd().Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					form[pair.Substring(0, eq)] = pair.Substring(eq + 1);
			}
			string path = request.Url.AbsolutePath;
			string session = path.Substring(0, path.LastIndexOf('/'));
			if (!sessions.Contains(session.Substring(session.LastIndexOf('/') + 1)))
				throw new Exception("No session " + session);
			int total = int.Parse((string) form["TOTAL_PART"]);
			int index = int.Parse((string) form["PART_INDEX"]);
			if (index == 1)
				parts[session] = new StringBuilder();
			((StringBuilder) parts[session]).Append((string) form["FILE_CONTENT"]);
			if (index < total)
				return "PART " + index + " OF " + total;
			string encoded = parts[session].ToString();
			parts.Remove(session);

			byte[] command = SupportClass.ToByteArray(CS16Coder.decodeUnzipBuffer(encoded));
			// A command sent as its hash is a binary serialized Hashtable; a new one is printed text.
			bool isHash = command.Length > 0 && command[0] == 0;
			Hashtable hash = isHash ? (Hashtable) CS16Coder.getDecodedObject(encoded) : new CSParser(new string(SupportClass.ToCharArray(command))).Hashtable;

			Hashtable data = new Hashtable();
			data["COMMAND"] = hash[CSName.NAME];
			data["PARTS"] = total;
			data["RECEIVED"] = hash[CSName.DATA] == null ? new Hashtable() : hash[CSName.DATA];
			CSResponse response = new CSResponse(hash[CSName.NAME] == null ? CSName.ERR_MSG : CSName.OK, data);
			Console.WriteLine("Command " + hash[CSName.NAME] + " in " + total + " part(s)");
			if (isHash)
			{
				Hashtable reply = new Hashtable();
				reply[CSName.OK] = response.responseOK;
				reply[CSName.DATA] = response.dataHash;
				return CS16Coder.zipAndEncodeBuffer(CS16Coder.hashToBytes(reply));
			}
			return CS16Coder.zipAndEncodeBuffer(SupportClass.ToSByteArray(response.Serilize));
		}
	}
}
