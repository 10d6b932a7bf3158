/*
 * Reads and changes Windows network adapter settings through WMI's
 * Win32_NetworkAdapterConfiguration class. A NicInfo instance holds one adapter's caption, service
 * name, MAC and the arrays of addresses, subnets and gateways. GetNicCards fills one instance per
 * IP-enabled adapter through GetInfo, and ListIP prints them. Each static method enumerates the
 * adapter configurations again and invokes WMI methods such as EnableStatic, SetGateways,
 * EnableDHCP or SetDNSServerSearchOrder on the ones it selects, so calls share no state. Most
 * exceptions are caught and passed to ErrMsg, so callers see nothing beyond that message.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;

namespace TalroLor
{
	/// <summary>
	/// class to get and set network stuff
	/// </summary>
	public class NicInfo
	{
		// different nic info
		public string caption;
		public string serviceName;
		public string MACAddress;
		/// <summary>
		/// ListIP reads ipAddresses, subNets and gateWays at the same index for each entry.
		/// </summary>
		public string[] ipAddresses;
		public string[] subNets;
		public string[] gateWays;

		protected void Reset()
		{
			caption = "";
			serviceName = "";
			MACAddress = "";
			ipAddresses = new string[1];
			ipAddresses[0] = "";
			// subNets and gateWays point to the same single-element array as ipAddresses, so until
			// GetInfo replaces them, writing an element through one field changes all three.
			subNets = ipAddresses;
			gateWays = ipAddresses;
		}
		//------------------------------------------------------------
		public NicInfo()
		{
			Reset();
		}

		//------------------------------------------------------------
		/// <summary>
		/// Extract NIC credentials from a Win32_NetworkAdapterConfiguration
		/// </summary>
		/// <param name="objMO"></param>
		/// <returns></returns>
		public bool GetInfo(ManagementBaseObject objMO)
		{
			bool res = false;
			// Reset runs first so that a false return leaves the object empty instead of holding a
			// previous adapter's values.
			Reset();
			if( !(bool)objMO["ipEnabled"]) return false;
			var propValue = objMO["IPAddress"];
			// When IPAddress is null the method returns false, and the fields stay as Reset left
			// them.
			if( propValue == null) return false;

			ipAddresses = (string[])propValue;
			caption = objMO["Caption"].ToString();
            serviceName = objMO["ServiceName"].ToString();
		    MACAddress = objMO["MACAddress"].ToString();

			subNets = (string[]) objMO["IPSubnet"];
			propValue = objMO["DefaultIPGateway"];
			// With no default gateway, gateWays keeps the one-element empty array from Reset, so
			// its length can differ from ipAddresses.
			if( propValue != null)		gateWays = (string[])propValue;

			res = true;
			return res;
		}

		//-----------------------------------------------------------

		/// <summary>
		/// get a list of network interface credentials
		/// </summary>
		/// <returns></returns>
		public static List<NicInfo> GetNicCards()
		{
			ManagementClass objMC;
			ManagementObjectCollection objMOC;
			NicInfo theNic;
			List<NicInfo> res = new List<NicInfo>();

			try {
				objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
				objMOC = objMC.GetInstances();
				foreach( ManagementObject objMO in objMOC)
				{
					// filter out all the none ip cards
					if( !(bool)objMO["ipEnabled"]) continue;
					theNic = new NicInfo();
					// The return value of GetInfo is ignored, so an adapter whose address lookup
					// returned false is still added with its reset fields.
					theNic.GetInfo(objMO);	// fill from nic card
					res.Add(theNic);		// append to result
				}
			}
            catch (Exception oops)
            {
                // After an exception, the adapters gathered so far are still returned.
                ErrMsg("Crash in GetNicCards:" + oops.Message);
			}
			return res;
		}


        //-----------------------------------------------------------

		/// <summary>
		/// Display info about nic cards in console
		/// </summary>
		public static void ListIP()
		{
			try {
				List<NicInfo> theInfo = GetNicCards();
				int n=0;
				int max = theInfo.Count;

				for( n=0; n < max; n++)
				{
					Console.WriteLine("Caption:"+theInfo[n].caption);
					Console.WriteLine("ServiceName:"+theInfo[n].serviceName);
					Console.WriteLine("MACAddresses:"+theInfo[n].MACAddress);
					Console.Write("IP:");
					// Each address prints as address,subnet,gateway, with no separator between
					// successive entries; an address past the last gateway prints an empty one.
					for( int m=0, mm=theInfo[n].ipAddresses.GetLength(0); m<mm; m++)
					{
						Console.Write("{0},{1},{2}", theInfo[n].ipAddresses[m],theInfo[n].subNets[m],m < theInfo[n].gateWays.Length ? theInfo[n].gateWays[m] : "");
					}
					Console.WriteLine();
				} // for
			} // try
			catch( Exception oops)
			{
				ErrMsg("Crash in ListIP:"+oops.Message);
			}
		}

		//-----------------------------------------------------------
		/// <summary>
		/// Set the ip address for a nic
		/// </summary>
		/// <param name="IPAddress"></param>
		/// <param name="SubnetMask"></param>
		/// <param name="Gateway"></param>
		public static void setIP(string IPAddress, string SubnetMask, string Gateway)
		{
			ManagementClass objMC = new ManagementClass ("Win32_NetworkAdapterConfiguration");
			ManagementObjectCollection objMOC = objMC.GetInstances ();
			try{

				// use default value
				if( SubnetMask == null || SubnetMask.Length<1) SubnetMask = "255.255.255.0";

				// make up a gateway
				if( Gateway == null || Gateway.Length < 1)
				{
					int pos = IPAddress.LastIndexOf('.');
					if( pos > 0)
					{
						Gateway = IPAddress.Substring(0,pos+1)+"1";
					}
				}

				// Only the first IP-enabled adapter gets the address, mask and gateway; giving
				// them to every adapter would make the addresses conflict.
				foreach( ManagementObject objMO in objMOC)
				{
					if( !(bool)objMO ["IPEnabled"]) continue;

					ManagementBaseObject newIP = null;
					ManagementBaseObject setIP = null;
					ManagementBaseObject setGateway = null;

					// Obtain in-parameters for the method
					newIP = objMO.GetMethodParameters ("EnableStatic");
					setGateway = objMO.GetMethodParameters("SetGateways");

					// Assign the new IP Address and SubnetMask to the array
					setGateway["DefaultIPGateway"] = new string[] { Gateway };
					setGateway["GatewayCostMetric"] = new int[] {1};

					newIP ["IPAddress"] = new string[] { IPAddress };
					newIP ["SubnetMask"] = new string[] {SubnetMask};

					// Execute the method
					setIP = objMO.InvokeMethod ("EnableStatic", newIP, null);
					// SetGateways runs after EnableStatic on the same adapter. Neither result is
					// checked, so the log line is written whatever the WMI calls return.
					setIP = objMO.InvokeMethod ("SetGateways", setGateway, null);

					MyMessages.LogMsg(
                        string.Format( "Updated IPAddress, SubnetMask and Default Gateway! ({0},{1},{2})",IPAddress, SubnetMask, Gateway));
					break;
				} // foreach
			} // try
			catch( Exception oops)
			{
				ErrMsg("Crash setting ip:"+oops.Message);
			}
		}

		/// <summary>
		/// are we using dhcp?
		/// </summary>
		/// <returns></returns>
		public static bool isUsingDHCP()
		{
			Boolean res = false;

			// WMI query
			ManagementObjectSearcher query = new ManagementObjectSearcher(
				"root\\CIMV2",
				"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");

			// Only IP-enabled configurations are visited, and the result is true if any one of
			// them reports DHCPEnabled. There is no try block, so WMI errors reach the caller.
			foreach (ManagementObject queryObj in query.Get())
			{
				foreach( PropertyData p in queryObj.Properties)
				{
					if( p.Name.Equals( "DHCPEnabled"))
					{
						// The value is compared as text, so a boolean True becomes "TRUE" after
						// ToUpper.
						if( p.Value.ToString().ToUpper().Equals("TRUE"))
						{
							res = true;
						}
						break;
					}
				}
			}

			return res;
		}

		//------------------------------------------------------------
		/// <summary>
		/// reset to dhcp
		/// </summary>
		/// <param name="nicName"></param>
		public static void SetDHCP(string nicName)
		{
			try
			{
				ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
				ManagementObjectCollection objMOC = objMC.GetInstances();
				foreach( ManagementObject objMO in objMOC)
				{
					// An empty or null nicName selects every IP-enabled adapter; otherwise only
					// the adapter whose Caption equals it exactly is changed.
					if( !(bool)objMO ["IPEnabled"]) continue;

					// blank nic name means all of them - use nic name to set just one
					if( nicName != null && nicName != "" && !objMO["Caption"].Equals(nicName)) continue;

					ManagementBaseObject newDNS = objMO.GetMethodParameters("SetDNSServerSearchOrder");
					// A null search order is sent after EnableDHCP, so the adapter is left with no
					// fixed name-server list.
					newDNS["DNSServerSearchOrder"] = null;

					ManagementBaseObject enableDHCP = objMO.InvokeMethod("EnableDHCP", null, null);
					ManagementBaseObject setDNS = objMO.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);
				} // foreach
			} // try
			catch( Exception oops)
			{
				ErrMsg("Crash in SetDHCP:"+oops.Message);
			}
		}

		//-------------------------------------------------------------
		public static string[] GetDnsAddresses()
		{
			// At most two name servers are returned, taken in enumeration order across all
			// interfaces, with no filter on interface type or status.
			int max = 2;
			string[] res = new string[max];

			try {

				int answers = 0;
				NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
				foreach (NetworkInterface adapter in nics)
				{
					IPInterfaceProperties properties = adapter.GetIPProperties();
					IPAddressCollection dnsServers = properties.DnsAddresses;
					if (dnsServers.Count > 0)
					{
						foreach (System.Net.IPAddress dns in dnsServers)
						{
							if( answers < max)
							{
								res[answers++] = dns.ToString();
							}
						} // foreach all dns servers
					} // if some servers
				}// foreach all nics

				// When fewer than two are found the array is shrunk, so one server gives length 1
				// and none gives an empty array. If an exception comes first, the unfilled slots
				// stay null.
				if( answers < max)
                    Array.Resize(ref res, answers);
            }
			catch( Exception oops)
            {
                MyMessages.LogMsg("GetDnsAddresses:" + oops.Message);
			}
			return res;
		}

		/// <summary>
		/// Find the nic interface matching the mac address and set its ip address to the values
		/// </summary>
		/// <param name="macID"></param>
		/// <param name="IPAddress"></param>
		/// <param name="SubnetMask"></param> 
		public static void SetIPAdressByMacID(string macID, string IPAddress, string SubnetMask)
		{
			// The WQL filter already limits the results to IP-enabled configurations.
			ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");
			ManagementObjectCollection queryResults = query.Get();
			int nI = 0;
			foreach (ManagementObject mo in queryResults)
			{
				nI++;
				// Each adapter has its own try block, so a failure on one does not stop the
				// others.
				try
				{
                    var mac = (string) mo["MACAddress"];
					// The comparison is exact and case-sensitive; an adapter without a MACAddress
					// never matches.
					if( string.Compare(mac,macID ) == 0)
                    {
						ManagementBaseObject mboMethodParams = null;
						ManagementBaseObject mboutPara = null;
						mboMethodParams = mo.GetMethodParameters("EnableStatic");
						mboMethodParams["IPAddress"] = new string[] { IPAddress };
						mboMethodParams["SubnetMask"] = new string[] { SubnetMask };
						// Only the address and mask change here; no gateway is set.
						mboutPara = mo.InvokeMethod("EnableStatic", mboMethodParams, null);
					}
				}
				catch(Exception oops)
				{
					ErrMsg("SetIPAdress failed to set IP : " + oops.Message);
				}
			}
		}

        //-------------------------------------------------------------
		/// <summary>
		/// Set the dns server on the New network card
		/// </summary>
		/// <param name="NIC"></param>
		/// <param name="DNS"></param>

		public static void setDNS(string NIC, string DNS)
		{
			ManagementClass objMC = new ManagementClass ("Win32_NetworkAdapterConfiguration");
			ManagementObjectCollection objMOC = objMC.GetInstances ();
			foreach( ManagementObject objMO in objMOC)
			{
				if( !(bool)objMO ["IPEnabled"]) continue;

				// Caption must equal NIC exactly; with a null NIC no adapter matches.
				if( !objMO["Caption"].Equals(NIC)) continue;

				try
				{
					ManagementBaseObject newDNS = objMO.GetMethodParameters("SetDNSServerSearchOrder");
					newDNS["DNSServerSearchOrder"] = DNS.Split(',');
					ManagementBaseObject setDNS = objMO.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);
				} // try
				catch( Exception oops)
				{
					ErrMsg("Crash in SetDNS:"+oops.Message);
				}
			} // foreach
		}

		/// <summary>
		/// All error text from this class goes through here to MyMessages.ErrMsg.
		/// </summary>
		protected static void ErrMsg( string msg)
		{
			MyMessages.ErrMsg( msg);
		}

	}// class nicInfo
}
