// Uses WelbeTix as a caller would: parse a bracketed file, print it back, write it as XML,
// round-trip it through CS16Coder and send it as a command to the ERS application.
// Usage: WelbeTixExample.exe <file> <url, e.g. http://127.0.0.1> <port>
using System;
using System.Collections;
using System.IO;
using WelbeTix;

public class WelbeTixExample
{
	public static void Main(string[] args)
	{
		Hashtable hash = new CSParser(new FileInfo(args[0])).Hashtable;
		Console.WriteLine("Printed back:\n" + new CSPrinter().printToScreen(hash));
		Console.WriteLine("As XML:\n" + new CSXMLSerializer().SerializeHash(hash));
		string encoded = CS16Coder.zipAndEncodeBuffer(CS16Coder.hashToBytes(hash));
		Hashtable decoded = (Hashtable) CS16Coder.getDecodedObject(encoded);
		Console.WriteLine("CS16Coder round trip: " + encoded.Length + " hex chars, " + decoded.Count + " keys back");
		CSResponse response = CSTransport.sendCommand(args[1], "ERS", args[2], new CSCommand(CSName.SEND_DATA, hash), true);
		Console.WriteLine("ERS answered " + response.responseOK + ":\n" + response.Serilize);
	}
}
