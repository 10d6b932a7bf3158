using System;
using System.IO;

// A working folder of a test's own, where the stand-ins keep their state, with the Windows-command
// stand-ins (stubs/commands) first on this process's PATH the way start.sh puts them on the
// installer's, and the installer's error messages sent to its log instead of message boxes.
public sealed class StandIns : IDisposable
{
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "cmd" + Guid.NewGuid().ToString("N"));
	private readonly string oldDir = Directory.GetCurrentDirectory();
	private readonly string oldPath = Environment.GetEnvironmentVariable("PATH");

	public StandIns()
	{
		string commands = null;
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null && commands == null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "stubs", "commands")))
				commands = Path.Combine(d.FullName, "stubs", "commands");
		Environment.SetEnvironmentVariable("PATH", commands + ":" + oldPath);
		Directory.CreateDirectory(Dir);
		Directory.SetCurrentDirectory(Dir);
		TalroLor.MyMessages.ErrMsgOutType = TalroLor.MyMessages.EM_LOG;
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("PATH", oldPath);
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(Dir, true);
	}
}
