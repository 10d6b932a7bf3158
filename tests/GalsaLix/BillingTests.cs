// Tests of GalsaLix.Billing, called as the installer's Altadll calls it, against the licence-server
// stand-in (stubs/LicenceServer), which always refuses. The "BillingApiUrl" setting of this test process
// (tests/App.config) gives the port. Both classes share one collection, so they run one after the other:
// the stand-in runs only while BillingTests runs, and the port is closed for BillingNoConnectionTests.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GalsaLix;
using Xunit;

namespace Tests.GalsaLix
{
	public class LicenceServerFixture : IDisposable
	{
		private readonly Process proc;

		public LicenceServerFixture()
		{
			int port = new Uri(ConfigurationManager.AppSettings["BillingApiUrl"]).Port;
			string exe = null;
			for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null && exe == null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "stubs", "LicenceServer", "bin", "Debug", "net48", "LicenceServer.exe");
				if (File.Exists(candidate))
					exe = candidate;
			}
			if (exe == null)
				throw new FileNotFoundException("build stubs/LicenceServer first");
			proc = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
			ManualResetEvent ready = new ManualResetEvent(false);
			proc.OutputDataReceived += (s, e) => ready.Set();
			proc.BeginOutputReadLine();
			if (!ready.WaitOne(30000))
				throw new TimeoutException("licence-server stand-in did not start");
		}

		public void Dispose()
		{
			proc.Kill();
			proc.WaitForExit();
		}
	}

	public abstract class BillingTestBase
	{
		protected const string Id = "test2001", Soft = "id9", Sid = "HULA0000000000042", Key = "testkey";
		protected readonly Billing b = new Billing();

		protected BillingTestBase()
		{
			b.SetGaltenixID(Id);
			b.SetSoftType(Soft);
			b.SetApiKey(Key);
			b.SetSID(Sid);
		}
	}

	[Collection("GalsaLix.Billing")]
	public class BillingTests : BillingTestBase, IClassFixture<LicenceServerFixture>
	{
		public BillingTests(LicenceServerFixture server)
		{
		}

		[Fact]
		public void EveryLicenceCallIsRefused()
		{
			Assert.Equal("null", b.getAPIkey(Id, "secret"));  // getParam's "absent"
			Assert.Equal((int)Billing.RESPID.NULLAPIRESP, b.CheckLicense(Id, Sid, Soft, b.GetHID()));
			// doInstall's code only says that the server answered (1); the refusal is the missing service tag
			Assert.Equal(1, b.doInstall(Id, Soft, b.GetHID(), "12"));
			Assert.Equal("null", b.getParam("s_id"));
			Assert.Equal(0, b.getLocations(Id, Soft, Key));
			Assert.Equal("0", b.addLocation(Id, Key, "Main Street"));
			// UnInstall's code, like doInstall's, only says that the server answered
			Assert.Equal(1, b.UnInstall(Id, Soft, Key, Sid));
			Assert.Equal("refused", b.getParam("status"));
			Assert.Equal(0, b.ReInstall(Id, Soft, Key, Sid));
		}

		// The installs' licence gate (Form1.DoAPIValidatePassword, through Altadll): the server install
		// and the repair stop when the licence server does not give an api key for the id and password.
		[Fact]
		public void InstallsStopAtTheLicenceGate()
		{
			Assert.False((bool)FreshDomain.Call(new ServTermInstall.Form1(), "DoAPIValidatePassword", Id, "secret"));
		}
	}

	[Collection("GalsaLix.Billing")]
	public class BillingNoConnectionTests : BillingTestBase
	{
		[Fact]
		public void ClosedPortGivesNoConnectionCodes()
		{
			Assert.Equal("", b.getAPIkey(Id, "secret"));
			Assert.Equal(2, b.CheckLicense(Id, Sid, Soft, b.GetHID()));
			Assert.Equal(2, b.doInstall(Id, Soft, b.GetHID(), "12"));
			Assert.Equal(2, b.getLocations(Id, Soft, Key));
			Assert.Equal("2", b.addLocation(Id, Key, "Main Street"));
			Assert.Equal(0, b.UnInstall(Id, Soft, Key, Sid));
			Assert.Equal(0, b.ReInstall(Id, Soft, Key, Sid));
		}
	}
}
