using System.IO;
using TalroLor;
using Xunit;

// The terminal install's way to its server T1, through the installer's own steps: AutoConnectToT1
// maps T1's share (a folder \\T1\hulapos$, which the NET stand-in connects) and reads the licence data
// of T1's install.dat, written here by the program's own xHexdIni as the server install leaves it;
// then the connector gets its firewall entry (FireWall.AddToFirewall, through the netsh.exe stand-in).
public class TerminalInstallTests
{
	[Fact]
	public void LicenceDataComesFromT1AndTheConnectorGetsItsFirewallEntry()
	{
		using (var s = new StandIns())
		{
			Directory.CreateDirectory("\\\\T1\\hulapos$");
			xHexdIni ini = new xHexdIni();
			ini.IniWriteValue("ACONN", "ALTAID", "1001");
			ini.IniWriteValue("ACONN", "APK", "T1APIKEY0001");
			ini.IniWriteValue("ACONN", "LOCN", "7");
			ini.IniWriteValue("ACONN", "LOCA_NAME", "Main Street");
			Assert.True(ini.WriteIni("\\\\T1\\hulapos$\\install\\install.dat", true));

			// 1: mapped with the POS user's password
			Assert.Equal(new[] { "1", "1001", "T1APIKEY0001", "7", "Main Street" }, FreshDomain.Run(d => d.ConnectToT1("T1", "pw")));
			Assert.Equal(new[] { "0", "", "", "", "" }, FreshDomain.Run(d => d.ConnectToT1("T2", "pw")));

			var addToFirewall = typeof(MyProcesses).Assembly.GetType("TalroLor.FireWall").GetMethod("AddToFirewall");
			Assert.True((bool)addToFirewall.Invoke(null, new object[] { Path.Combine(s.Dir, "HulaPOS/Connector\\BralaVel.exe"), "BralaVel", false }));
		}
	}
}
