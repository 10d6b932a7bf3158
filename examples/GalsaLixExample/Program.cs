// GalsaLixExample -- makes each GalsaLix.Billing call the way the installer (Altadll) does and prints what came back.
// Start the licence-server stand-in first:  mono stubs/LicenceServer/bin/Debug/net48/LicenceServer.exe 8642
// (App.config points BillingApiUrl at http://127.0.0.1:8642/bapi/)
using System;
using GalsaLix;

class Program
{
	static Billing b = new Billing();

	static void Show(string call, object result)
	{
		Console.WriteLine(call + " => " + result + " | success=" + b.getParam("success") + " status=" + b.getParam("status")
			+ " message=" + b.getParam("message") + " api_message=" + b.getParam("api_message"));
	}

	static void Main()
	{
		string id = "demo1001", soft = "id9", sid = "HULA0000000000001";
		b.GetHID();  // the hardware id from WMI, as Altadll asks it
		string apiKey = b.getAPIkey(id, "secret");
		Show("getAPIkey", apiKey);
		b.SetGaltenixID(id);
		b.SetSoftType(soft);
		b.SetApiKey("demokey");
		b.SetSID(sid);
		Show("CheckLicense", b.CheckLicense(id, sid, soft, b.GetHID()));
		Show("doInstall", b.doInstall(id, soft, b.GetHID(), "12") + " s_id=" + b.getParam("s_id"));
		Show("getLocations", b.getLocations(id, soft, "demokey") + " locations=" + b.getParam("locations"));
		Show("addLocation", b.addLocation(id, "demokey", "Main Street"));
		Show("UnInstall", b.UnInstall(id, soft, "demokey", sid));
		Show("ReInstall", b.ReInstall(id, soft, "demokey", sid));
	}
}
