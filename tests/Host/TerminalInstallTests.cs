using System.IO;
using TalroLor;
using Xunit;

// The terminal install's way to the connector, by the calls the installer makes through its own
// MyProcesses.RunCmd and FireWall: T1's share (a folder \\T1\hulapos$) connected with the NET stand-in,
// the connector package installed by the MSIEXEC.exe stand-in into the HulaPOS folder of
// C:\HULAROOT.ini, its firewall entry kept by the netsh.exe stand-in (timeouts of 5 s at most: a longer
// one makes RunCmd show the wait cursor, which needs a display).
public class TerminalInstallTests
{
	[Fact]
	public void ConnectorComesFromT1AndGetsItsFirewallEntry()
	{
		using (var s = new StandIns())
		{
			Directory.CreateDirectory("\\\\T1\\hulapos$");
			Assert.Contains("completed successfully", MyProcesses.RunCmd("net", "use \\\\T1\\hulapos$ /USER:HULAPOS \"pw\"", true, 5000, true));
			Assert.Contains("\\\\T1\\hulapos$", MyProcesses.RunCmd("net", "use", true, 5000));
			Assert.Contains("deleted successfully", MyProcesses.RunCmd("net", "use \\\\T1\\hulapos$ /D", true, 5000));
			Assert.Contains("network path was not found", MyProcesses.RunCmd("net", "use \\\\T2\\hulapos$", true, 5000) + MyProcesses.RunCmdError);

			Directory.CreateDirectory(Path.Combine(s.Dir, "HulaPOS", "connector"));
			File.WriteAllText("C:\\HULAROOT.ini", Path.Combine(s.Dir, "HulaPOS") + "\n");
			File.WriteAllText("BralaVelSetup.msi", "Connector\\BralaVel.exe\n");
			MyProcesses.RunCmd("MSIEXEC.exe", "/i \"" + Path.Combine(s.Dir, "bralaVelSetup.msi").Replace('/', '\\') + "\" /qb", true, 5000);
			string exe = Path.Combine(s.Dir, "HulaPOS", "connector", "BralaVel.exe");
			MyProcesses.RunCmd(exe, "-fromSetup", true, 5000);
			var addToFirewall = typeof(MyProcesses).Assembly.GetType("TalroLor.FireWall").GetMethod("AddToFirewall");
			Assert.True((bool)addToFirewall.Invoke(null, new object[] { exe, "BralaVel", false }));
			Assert.Equal("BralaVel|" + exe.Replace('/', '\\') + "\n", File.ReadAllText("firewall.txt"));
			Assert.Contains("Connector\\BralaVel.exe -fromSetup\n", s.Log);
		}
	}
}
