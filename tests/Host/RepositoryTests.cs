using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The Load's template list (Form1.GetTemplateNames, which downloads list.php), from the package-repository
// stand-in (stubs/repository/server.py, started here) at the URI of a Setup.ini that the program finds
// through its own C:\HULAROOT.ini.
public class RepositoryTests : IDisposable
{
	private const int Port = 47392;
	private readonly string dir = Path.Combine(Path.GetTempPath(), "rep" + Guid.NewGuid().ToString("N"));
	private readonly string oldDir = Directory.GetCurrentDirectory();
	private readonly Process server;

	public RepositoryTests()
	{
		string script = null;
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null && script == null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "stubs", "repository", "server.py")))
				script = Path.Combine(d.FullName, "stubs", "repository", "server.py");
		server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + Port) { UseShellExecute = false, RedirectStandardError = true });
		server.BeginErrorReadLine();
		// Polls until the script listens: about a hundred tries 100 ms apart, roughly ten seconds,
		// before the last SocketException is rethrown.
		for (int i = 0; ; i++)
		{
			try { new TcpClient("127.0.0.1", Port).Close(); break; }
			catch (SocketException) { if (i > 100) throw; Thread.Sleep(100); }
		}
		Directory.CreateDirectory(Path.Combine(dir, "HulaPOS"));
		// Must come before the writes below, since "C:\\HULAROOT.ini" is a relative name on Mono
		// under Linux (the backslash is an ordinary file-name character), so it lands in this
		// folder.
		Directory.SetCurrentDirectory(dir);
		File.WriteAllText("C:\\HULAROOT.ini", Path.Combine(dir, "HulaPOS") + "\n");
		File.WriteAllText(Path.Combine(dir, "HulaPOS", "Install\\Setup.ini"), "{ URI = \"http://127.0.0.1:" + Port + "/\"; }\n");
	}

	public void Dispose()
	{
		server.Kill();
		server.WaitForExit();
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void TemplateListComesFromTheRepository()
	{
		Assert.Equal(new[] { "Quick Service", "Table Service" }, FreshDomain.Run(d => d.TemplateNames()));
	}
}
