// LicenceServer -- the plain stand-in for the licence/billing API server that GalsaLix.Billing calls.
// The real server cannot be had here. This one speaks the same protocol, written from Billing's side:
// a GET to .../bapi/?f=<Func>&time=<time>&<name>=<value>..., each value being base64 of the hex of the
// TripleDES text (Billing's key and IV, ECB, zero padding); the answer is <output> with one child element
// per result, each value encoded the same way.
// It ALWAYS REFUSES: whatever the function, the answer is success 0 with a status/message/api_message that
// says the request was refused and names the function and the id (altaid) received. It never gives an
// api key, a service tag or a location.
// Usage: mono LicenceServer.exe <port>   (listens on http://127.0.0.1:<port>/)
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;

class LicenceServer
{
	static readonly byte[] key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_24_BYTES");
	static readonly byte[] iv = Encoding.UTF8.GetBytes("IV_PLACE");

	static TripleDES Algorithm()
	{
		TripleDES a = TripleDES.Create();
		a.IV = iv;
		a.Key = key;
		a.Mode = CipherMode.ECB;
		a.Padding = PaddingMode.Zeros;
		return a;
	}

	// base64 -> ASCII hex -> TripleDES -> UTF8 text, trailing zeros removed
	static string Decode(string value)
	{
		string hex = Encoding.ASCII.GetString(Convert.FromBase64String(value));
		byte[] buf = new byte[hex.Length / 2];
		for (int i = 0; i < buf.Length; i++)
			buf[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
		byte[] outBuf = Algorithm().CreateDecryptor().TransformFinalBlock(buf, 0, buf.Length);
		return Encoding.UTF8.GetString(outBuf).TrimEnd('\0');
	}

	// UTF8 text -> TripleDES -> upper-case hex -> base64 of its ASCII
	static string Encode(string text)
	{
		byte[] inBuf = Encoding.UTF8.GetBytes(text);
		byte[] outBuf = Algorithm().CreateEncryptor().TransformFinalBlock(inBuf, 0, inBuf.Length);
		string hex = BitConverter.ToString(outBuf).Replace("-", "");
		return Convert.ToBase64String(Encoding.ASCII.GetBytes(hex));
	}

	static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("LicenceServer (stand-in, always refuses) listening on http://127.0.0.1:" + port + "/bapi/");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			string body = null;
			try
			{
				if (ctx.Request.Url.AbsolutePath.EndsWith("/bapi/"))
					body = Answer(ctx.Request.RawUrl);
			}
			catch (Exception ex)
			{
				Console.WriteLine("bad request: " + ex.Message);
			}
			ctx.Response.StatusCode = body == null ? 400 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "bad request");
			ctx.Response.ContentType = "text/xml";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	// Reads f, time and each parameter (Billing does not URL-escape its base64 values, so the raw query is split)
	static string Answer(string rawUrl)
	{
		Dictionary<string, string> p = new Dictionary<string, string>();
		int q = rawUrl.IndexOf('?');
		foreach (string pair in q < 0 ? new string[0] : rawUrl.Substring(q + 1).Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
				p[pair.Substring(0, eq)] = Decode(pair.Substring(eq + 1));
		}
		string f, time, id;
		p.TryGetValue("f", out f);
		p.TryGetValue("time", out time);
		p.TryGetValue("altaid", out id);
		Console.WriteLine("request f=" + f + " time=" + time + " altaid=" + id + " params=" + string.Join(" ", p.Keys) + " -> refused");
		string text = f + " for id " + id;
		return "<output>"
			+ "<success>" + Encode("0") + "</success>"
			+ "<status>" + Encode("refused") + "</status>"
			+ "<message>" + Encode("Licence request refused: " + text) + "</message>"
			+ "<api_message>" + Encode("failure: request refused: " + text) + "</api_message>"
			+ "</output>";
	}
}
