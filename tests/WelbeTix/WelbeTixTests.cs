/*
 * Exercises the parser, printer, hex coder, file and string helpers, command and response
 * wrappers, HTTP transport, XML serializer and loggers against real files and a live stub server.
 * xUnit builds a new instance for each test, so every test gets its own temporary directory, and
 * Dispose removes it recursively. Most tests round-trip data: Sample builds a nested map that is
 * printed, encoded or serialized and then read back. The static transport limit and the console
 * writer that tests change are restored in finally blocks, so later tests see the defaults.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WelbeTix;
using Xunit;

public class WelbeTixTests : IDisposable
{
	/// <summary>
	/// A random name without hyphens keeps parallel test instances from sharing a folder.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), "wtx" + Guid.NewGuid().ToString("N"));

	public WelbeTixTests()
	{
		Directory.CreateDirectory(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Writes the text, then returns a FileInfo for that path so tests can hand it to file-based
	/// constructors.
	/// </summary>
	private FileInfo Write(string name, string text)
	{
		File.WriteAllText(Path.Combine(dir, name), text);
		return new FileInfo(Path.Combine(dir, name));
	}

	/// <summary>
	/// The same inner map is stored both inside LIST and under INNER, so one object is reachable
	/// twice. LEVEL is the string "4", while RATE is a double.
	/// </summary>
	private static Hashtable Sample()
	{
		Hashtable inner = new Hashtable();
		inner["LEVEL"] = "4";
		Hashtable hash = new Hashtable();
		hash["NAME"] = "Main Street";
		hash["LIST"] = new ArrayList(new object[] { "a", "b c", inner });
		hash["INNER"] = inner;
		hash["RATE"] = 2.5;
		return hash;
	}

	[Fact]
	public void ParserReadsTheBracketedFormatFromAFileAndAPath()
	{
		FileInfo f = Write("a.txt", "# comment\n{ name = 'it'; path = C:\\HulaPOS\\x; n = 12; d = 2.5; neg = -3; on = YES; off = no;\n"
			+ " list = (1, \"two\", three,); map = {k = v;}; x = <\"1.5\">; }");
		Hashtable h = new CSParser(f).Hashtable;
		Assert.Equal("it", h["name"]);
		Assert.Equal("C:\\HulaPOS\\x", h["path"]);
		Assert.Equal(12, h["n"]);
		Assert.Equal(2.5, h["d"]);
		Assert.Equal(-3, h["neg"]);
		Assert.Equal(true, h["on"]);
		Assert.Equal(false, h["off"]);
		Assert.Equal(new ArrayList(new object[] { 1, "two", "three" }), h["list"]);
		Assert.Equal("v", ((Hashtable) h["map"])["k"]);
		Assert.Equal(1.5, h["x"]);
		Assert.Equal(12, new CSParser(f.FullName).Hashtable["n"]);
		// A bracketed value before n must be skipped without breaking the parse; only n is
		// checked.
		Assert.Equal(1, new CSParser("{ d = ['31/12/2024']; n = 1; }").Hashtable["n"]);
	}

	[Fact]
	public void MalformedFileGivesUnexpectedToken()
	{
		// The key c on the second line is followed by d instead of "=".
		SystemException e = Assert.Throws<SystemException>(() => new CSParser(Write("bad.txt", "{ a = b;\n c d; }")).Hashtable);
		// The message carries the short file name and the line where the bad token sits.
		Assert.Contains("Unexpected token on file :bad.txt at line number: 2 expecting =", e.Message);
		// A bare parenthesised list at the top level is expected to throw.
		Assert.Throws<SystemException>(() => new CSParser(Write("list.txt", "(a, b)")).Hashtable);
		// A missing file fails in the constructor, before Hashtable is read.
		Assert.Throws<SystemException>(() => new CSParser(new FileInfo(Path.Combine(dir, "none.txt"))));
	}

	[Fact]
	public void PrinterWritesWhatTheParserReadsBack()
	{
		string text = new CSPrinter().printToScreen(Sample());
		Hashtable back = new CSParser(text).Hashtable;
		Assert.Equal("Main Street", back["NAME"]);
		Assert.Equal(2.5, back["RATE"]);
		Assert.Equal("4", ((Hashtable) ((ArrayList) back["LIST"])[2])["LEVEL"]);
		FileInfo f = new FileInfo(Path.Combine(dir, "out.txt"));
		new CSPrinter(f).startPrintHashtable(Sample());
		Assert.Equal("b c", ((ArrayList) new CSParser(f).Hashtable["LIST"])[1]);
		Hashtable q = new Hashtable();
		// Embedded quotes and backslashes must survive printing and parsing unchanged.
		q["Q"] = "say \"hi\" in C:\\HulaPOS\\";
		Assert.Equal(q["Q"], new CSParser(new CSPrinter().printToScreen(q)).Hashtable["Q"]);
	}

	[Fact]
	public void CoderRoundTrips()
	{
		sbyte[] bytes = SupportClass.ToSByteArray("Hula\u00ff\u0001");
		// Six input characters give twelve output characters, so each byte becomes two characters.
		Assert.Equal("48756c61ff01", CS16Coder.encodeBuffer(bytes));
		Assert.Equal(bytes, CS16Coder.decodeBuffer("48756c61ff01"));
		Assert.Equal(bytes, CS16Coder.decodeUnzipBuffer(CS16Coder.zipAndEncodeBuffer(bytes)));
		FileInfo f = Write("in.bin", "file data");
		FileInfo g = new FileInfo(Path.Combine(dir, "back.bin"));
		CS16Coder.decodeBuffer(CS16Coder.encodeBuffer(f), g);
		Assert.Equal("file data", File.ReadAllText(g.FullName));
		// The target is made longer than the decoded data. The next assertion shows the old tail
		// does not remain after decoding.
		File.WriteAllText(g.FullName, "older and longer file data");
		CS16Coder.decodeBuffer(CS16Coder.encodeBuffer(f), g);
		Assert.Equal("file data", File.ReadAllText(g.FullName));
		Hashtable h = (Hashtable) CS16Coder.getDecodedObject(CS16Coder.zipAndEncodeBuffer(CS16Coder.hashToBytes(Sample())));
		Assert.Equal("Main Street", h["NAME"]);
		FileInfo hf = new FileInfo(Path.Combine(dir, "h.bin"));
		File.WriteAllBytes(hf.FullName, SupportClass.ToByteArray(CS16Coder.hashToBytes(Sample())));
		Assert.Equal(2.5, CS16Coder.readHashTable(hf)["RATE"]);
		// A file holding plain text rather than serialized map bytes yields null.
		Assert.Null(CS16Coder.readHashTable(f));

		// Console output is captured and restored in finally, so a failing Main cannot leave later
		// tests writing into sw.
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try
		{
			CS16Coder.Main(new string[0]);
		}
		finally
		{
			Console.SetOut(old);
		}
		// Main is expected to print the same line twice.
		Assert.Equal("SDSDS" + Environment.NewLine + "SDSDS" + Environment.NewLine, sw.ToString());
	}

	[Fact]
	public void FileUtilsWriteAndRead()
	{
		FileInfo f = new FileInfo(Path.Combine(dir, "f.txt"));
		// The CRLF separator is split away, leaving two lines with no trailing carriage return.
		CSFileUtils.writeFile(f, "one\r\ntwo");
		Assert.Equal(new ArrayList(new[] { "one", "two" }), CSFileUtils.getLinesForFile(f));
		CSFileUtils.writeFile(f, new byte[] { 65, 66 });
		Assert.Equal(new sbyte[] { 65, 66 }, CSFileUtils.getFileData(f));
		// The signed value -1 reaches disk as byte 255.
		CSFileUtils.writeFile(f, new sbyte[] { -1, 67 });
		Assert.Equal(new byte[] { 255, 67 }, File.ReadAllBytes(f.FullName));
		CSFileUtils.writeHashTableToFile(f, Sample());
		Assert.Equal("Main Street", CSFileUtils.readHashTable(f)["NAME"]);
	}

	[Fact]
	public void CommandAndResponseSerialize()
	{
		CSCommand c = new CSCommand("GET_UPDATE", Sample());
		// The command name is stored under CSName.NAME, and the payload map is stored under
		// CSName.DATA.
		Assert.Equal("GET_UPDATE", c.Hash[CSName.NAME]);
		Hashtable printed = new CSParser(c.Serilize).Hashtable;
		Assert.Equal("Main Street", ((Hashtable) printed[CSName.DATA])["NAME"]);
		CSResponse r = new CSResponse("OK", "{ A = 1; }");
		Assert.True(r.Ok);
		Assert.Equal(1, r.dataHash["A"]);
		Assert.False(new CSResponse("NO", new Hashtable()).Ok);
		// The serialized response quotes keys and values.
		Assert.Contains("\"OK\" = \"OK\"", r.Serilize);
	}

	[Fact]
	public void TransportSendsCommandsToTheErsApplication()
	{
		int port = FreePort();
		string root = AppDomain.CurrentDomain.BaseDirectory;
		// Climbs one parent directory per pass until a folder containing stubs is found.
		while (!Directory.Exists(Path.Combine(root, "stubs")))
			root = Path.GetDirectoryName(root);
		// The port goes to the stub as its only argument.
		Process ers = Process.Start(new ProcessStartInfo("mono", Path.Combine(root, "stubs/ErsServer/bin/Debug/net48/ErsServer.exe") + " " + port) { UseShellExecute = false, RedirectStandardOutput = true });
		try
		{
			// Blocks until the stub prints its first line, so no request is sent before it is
			// listening.
			ers.StandardOutput.ReadLine();
			// The limit is shrunk to 100 so that Sample's payload is sent in several parts, which
			// the PARTS check confirms. It is static, so finally sets it back to 24000.
			CSTransport.maxStringLen = 100;
			CSResponse r = CSTransport.sendCommand("http://127.0.0.1", "ERS", port.ToString(), new CSCommand("SEND_DATA", Sample()), true);
			Assert.True(r.Ok);
			Assert.Equal("SEND_DATA", r.dataHash["COMMAND"]);
			Assert.True(int.Parse((string) r.dataHash["PARTS"]) > 1);
			Assert.Equal("Main Street", ((Hashtable) r.dataHash["RECEIVED"])["NAME"]);
			r = CSTransport.sendCommand("http://127.0.0.1", "ERS", port.ToString(), new CSCommand("GET_UPDATE", Sample()), false);
			Assert.Equal("GET_UPDATE", r.dataHash["COMMAND"]);
			Assert.Equal(2.5, ((Hashtable) r.dataHash["RECEIVED"])["RATE"]);
			// The session id is expected to be 32 characters long.
			Assert.Equal(32, CSTransport.sessionID("http://127.0.0.1:" + port + "/scripts/WebObjects.exe/ERS.woa").Length);
			// A freshly chosen free port has no listener, so sending must throw.
			Assert.Throws<SystemException>(() => CSTransport.sendCommand("http://127.0.0.1", "ERS", FreePort().ToString(), new CSCommand("X", null), true));
		}
		finally
		{
			CSTransport.maxStringLen = 24000;
			ers.Kill();
		}
	}

	private static int FreePort()
	{
		// Port 0 lets the OS choose a port. The listener is stopped at once so the caller can bind
		// it.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint) l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	[Fact]
	public void UtilsSplitCleanAndFormat()
	{
		// The string is cut into chunks of three: "abcde" gives "abc" and "de".
		Assert.Equal(new ArrayList(new[] { "abc", "de" }), CSUtils.getPartVectorForString("abcde", 3));
		// Pieces are trimmed, and the empty piece between the two commas is dropped.
		Assert.Equal(new ArrayList(new[] { "a", "b" }), CSUtils.convertStringToArray(" a ,, b", ","));
		Assert.Equal(new ArrayList(new[] { "x" }), CSUtils.eliminateEmptyStrings(new ArrayList(new[] { "", "x", "" })));
		Assert.Equal(new ArrayList(new[] { "l1", "l2" }), CSUtils.getLinesForString("l1\nl2"));
		Assert.Equal("ab", CSUtils.cleanString("\"a\"b"));
		Assert.Equal(DateTime.Now.AddDays(-2).Date, CSUtils.currentDate(2).Date);
		DateTime d = CSUtils.getDateForFormat("20241231", "yyyyMMdd");
		Assert.Equal("31/12/2024", CSUtils.dateStringFormatter(d, "dd/MM/yyyy"));
		// Text that cannot be parsed falls back to today's date.
		Assert.Equal(DateTime.Now.Date, CSUtils.getDateForFormat("bad", "yyyyMMdd").Date);
		Assert.Equal(d, CSUtils.getDateFromFileName("20241231.log"));
		Assert.Equal("text", CSUtils.stringValueFromStream(new MemoryStream(new byte[] { 116, 101, 120, 116 })));
		DataTable t = new DataTable();
		t.Columns.Add("A");
		t.Columns.Add("B");
		t.Rows.Add("1", DBNull.Value);
		t.Rows.Add("say \"hi\"", "2");
		FileInfo f = new FileInfo(Path.Combine(dir, "t.csv"));
		CSUtils.DataTableToCSV(t, f);
		// Every value is quoted, DBNull is written as nothing, and embedded quotes are doubled.
		Assert.Equal(new[] { "\"A\",\"B\"", "\"1\",", "\"say \"\"hi\"\"\",\"2\"" }, File.ReadAllLines(f.FullName));
	}

	[Fact]
	public void XmlSerializerWritesNestedListsAndMaps()
	{
		string xml = new CSXMLSerializer().SerializeHash(Sample());
		Assert.Contains("<string>NAME</string>", xml);
		Assert.Contains("<vector>", xml);
		Assert.Contains("<double>2.5</double>", xml);
		// A map inside a list and a map inside a map must both reach the output. The parsed 4 is
		// an int, so it is written as an int element.
		Assert.Contains("<int>4</int>", new CSXMLSerializer().SerializeHash(new CSParser("{ L = ({ N = 4; },); }").Hashtable));
		Assert.Contains("<int>4</int>", new CSXMLSerializer().SerializeHash(new CSParser("{ M = { N = 4; }; }").Hashtable));
		FileInfo f = new FileInfo(Path.Combine(dir, "h.xml"));
		new CSXMLSerializer().SerializeHashToFile(Sample(), f);
		Assert.Contains("Main Street", File.ReadAllText(f.FullName));
	}

	[Fact]
	public void LoggersWriteEachLevel()
	{
		CSLogger l = CSLogger.CLogger(Path.Combine(dir, "cs"));
		string logDir = l.logDir().FullName;
		l.logError("e1");
		l.logDebug("d1");
		l.logException("x1");
		l.logRawMsg("r1");
		// Searching starts at the parent of logDir, because the log files are found by a name
		// fragment rather than by a known path.
		string text = ReadLogs(Path.GetDirectoryName(logDir), "ERROR_LOG_");
		foreach (string s in new[] { "e1", "DEBUG  : d1", "STACK TRACE", "r1" })
			Assert.Contains(s, text);

		DCMonitor.CLogger c = new DCMonitor.CLogger(typeof(WelbeTixTests), Path.Combine(dir, "dc"), "TESTLOG");
		// Screen echo is switched off before logging.
		c.AppendToScreen = false;
		c.error("m1");
		c.error("m2", new Exception("boom"));
		c.debug("m3");
		c.info("m4");
		c.warn("m5");
		text = ReadLogs(dir, "TESTLOG");
		// Each entry reads as level, colon, the class name of the type given to the constructor in
		// brackets, then "--" and the message.
		foreach (string s in new[] { "ERROR: [WelbeTixTests] -- m1", "boom", "DEBUG: [WelbeTixTests] -- m3", "INFO:", "WARN:" })
			Assert.Contains(s, text);
	}

	private static string ReadLogs(string root, string name)
	{
		string text = "";
		// Matching is done on the full path, so a directory whose name contains the fragment also
		// pulls in its files.
		foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
			if (f.Contains(name))
				text += File.ReadAllText(f);
		return text;
	}
}
