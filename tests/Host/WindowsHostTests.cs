using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using TalroLor;
using Xunit;

// The start job's facts about this machine, read by the installer's own ComputerInfo, NetworkInfo and
// NicInfo through the WMI stand-in (stubs/System.Management) and the kernel32/netapi32 stand-in
// (stubs/native, reached through the dllmap of tests/App.config), and what the code asks WMI to change,
// which the stand-in keeps in wmi-state.txt of the working folder.
public class WindowsHostTests : IDisposable
{
	private readonly StandIns s;
	private readonly string dir;

	public WindowsHostTests()
	{
		// xunit runs shadow copies of the assemblies; Mono looks for the dllmap's library beside them
		string shadow = Path.Combine(Path.GetDirectoryName(typeof(NetworkInfo).Assembly.Location), "libwinhost.so");
		if (!File.Exists(shadow))
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libwinhost.so"), shadow);
		s = new StandIns();
		dir = s.Dir;
	}

	public void Dispose()
	{
		s.Dispose();
	}

	[Fact]
	public void LoadFindsAWorkgroupMachineWithItsAddressesAndDhcpSetting()
	{
		string type;
		Assert.Equal("WORKGROUP", ComputerInfo.GetDomainWorkGroupName(out type));
		Assert.Equal("WORKGROUP", type);
		string netbios = Environment.MachineName.Split('.')[0].ToUpper();
		Assert.Equal(netbios.Substring(0, Math.Min(15, netbios.Length)), ComputerInfo.GetNetbiosComputerNameViaKernel());
		Assert.NotEmpty(NetworkInfo.GetLocalIpAddresses());
		bool machineDhcp = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().GetIPv4Properties().IsDhcpEnabled);
		Assert.Equal(machineDhcp, NicInfo.isUsingDHCP());
		string[] machineAddresses = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address.ToString()).ToArray();
		Assert.Contains(NicInfo.GetNicCards(), c => machineAddresses.Contains(c.ipAddresses[0]));
	}

	[Fact]
	public void ChangesAskedOfWmiAreKeptNotDone()
	{
		NicInfo.setIP("10.1.2.3", "", "");
		Assert.False(NicInfo.isUsingDHCP());
		NicInfo card = NicInfo.GetNicCards().First(c => c.ipAddresses[0] == "10.1.2.3");
		Assert.Equal(new[] { "255.255.255.0" }, card.subNets);
		Assert.Equal(new[] { "10.1.2.1" }, card.gateWays);
		NicInfo.SetDHCP("");
		Assert.True(NicInfo.isUsingDHCP());

		Assert.True(ComputerInfo.SetWinComputerName("HULA-T001"));
		Assert.False(ComputerInfo.SetWinComputerName("bad name!"));
		Assert.Equal(1, ComputerInfo.DoXpShare("hulapos$", dir, "HulaPOS Share"));
		Assert.Equal(2, ComputerInfo.DoXpShare("HULAPOS$", dir, "HulaPOS Share"));
		Assert.Equal(new[] { "hulapos$" }, ComputerInfo.FindDriveShares());
		string state = File.ReadAllText("wmi-state.txt");
		Assert.Contains("ComputerName=HULA-T001", state);
		Assert.Contains("Share.hulapos$=" + dir + "|HulaPOS Share", state);
		Assert.Equal(0, ComputerInfo.DeleteShare("hulapos$"));
		Assert.Empty(ComputerInfo.FindDriveShares());
		Assert.Equal(Environment.MachineName, ComputerInfo.GetEnvName());
	}

	// Billing keeps the id in a static field, which other tests set: it is asked in a fresh AppDomain.
	[Fact]
	public void LicenceHardwareIdComesFromThisMachine()
	{
		string hid = FreshDomain.Run(d => d.HardwareId());
		Assert.Matches("^[0-9A-F]{16}[0-9A-F]{8}.+", hid);
		Assert.Equal(hid, FreshDomain.Run(d => d.HardwareId()));
	}
}
