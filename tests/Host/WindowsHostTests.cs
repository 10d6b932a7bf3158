using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using TalroLor;
using Xunit;

// The start job's facts about this machine, read by the installer's own ComputerInfo, NetworkInfo and
// NicInfo through the WMI stand-in (stubs/System.Management) and the netapi32 stand-in (stubs/native,
// reached through the dllmap of the program's config file, ServTermInstall.exe.config), and what the
// code asks WMI to change, which the stand-in keeps in wmi-state.txt of the working folder.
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
		Assert.NotEmpty(NetworkInfo.GetLocalIpAddresses());
		bool machineDhcp = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().GetIPv4Properties().IsDhcpEnabled);
		Assert.Equal(machineDhcp, NicInfo.isUsingDHCP());
	}

	[Fact]
	public void ChangesAskedOfWmiAreKeptNotDone()
	{
		NicInfo.setIP("10.1.2.3", "", "");
		Assert.False(NicInfo.isUsingDHCP());
		NicInfo.SetDHCP("");
		Assert.True(NicInfo.isUsingDHCP());

		Assert.True(ComputerInfo.SetWinComputerName("HULA-T001"));
		// 1: shared, 2: already shared
		Assert.Equal(1, ComputerInfo.DoXpShare("hulapos$", dir, "HulaPOS Share"));
		Assert.Equal(2, ComputerInfo.DoXpShare("hulapos$", dir, "HulaPOS Share"));
	}

	[Fact]
	public void AdaptersAreListedAndTheirDhcpSettingReadFromTheLiveOnes()
	{
		// each adapter holds an IPv4 and an IPv6 address with one gateway, and reports DHCP; those that
		// are down or have no IPv4 address (not IP-enabled) keep reporting it
		File.WriteAllLines("wmi-state.txt", NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
			.SelectMany(n => new[] { n.Id + ".IPAddress=10.1.2.3,fd00::5", n.Id + ".IPSubnet=255.255.255.0,64", n.Id + ".DefaultIPGateway=10.1.2.1", n.Id + ".DHCPEnabled=True" }));
		TextWriter console = Console.Out;
		StringWriter listing = new StringWriter();
		Console.SetOut(listing);
		try
		{
			NicInfo.ListIP();
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("IP:10.1.2.3,255.255.255.0,10.1.2.1fd00::5,64,", listing.ToString());

		NicInfo.setIP("10.1.2.4", "", "");
		Assert.False(NicInfo.isUsingDHCP());
	}

	[Fact]
	public void FolderWithASpaceIsSharedWithNet()
	{
		string folder = Path.Combine(dir, "Hula POS");
		Directory.CreateDirectory(folder);
		Assert.Equal(1, ComputerInfo.DoWin7ShareUsingNet("hulapos$", folder, "HulaPOS Share", "Administrator"));
		Assert.Contains("Share.hulapos$=" + folder + "|", File.ReadAllLines("wmi-state.txt"));
	}

	// there is no domain here: a domain join fails and leaves the machine in its workgroup
	[Fact]
	public void DomainJoinDoesNotJoinAWorkgroupOfThatName()
	{
		Assert.NotEqual(0, NetworkInfo.domainJoin(null, "HULADOMAIN", null, "admin", "secret"));
		string type;
		Assert.Equal("WORKGROUP", ComputerInfo.GetDomainWorkGroupName(out type));
	}

	// Billing keeps the id in a static field: it is asked in a fresh AppDomain, as a new process asks it.
	[Fact]
	public void LicenceHardwareIdComesFromThisMachine()
	{
		string hid = FreshDomain.Run(d => d.HardwareId());
		Assert.Matches("^[0-9A-F]{16}[0-9A-F]{8}.+", hid);
		Assert.Equal(hid, FreshDomain.Run(d => d.HardwareId()));
	}
}
