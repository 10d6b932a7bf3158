// Stand-in for the WMI service of Windows: the Win32_ classes the installer and GalsaLix ask for,
// answered from this machine (its name, network adapters and addresses, processor, the working
// folder's file system as drive C:, board and disk serial numbers), a machine that is in the
// workgroup WORKGROUP. What the code asks WMI to change (a rename, shares created or deleted, static
// addresses, gateways, DNS servers, DHCP) is not done to this machine: it is kept in the file
// wmi-state.txt in the working folder, one key=value a line, and answered from there afterwards.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace System.Management
{
	internal static class Machine
	{
		private const string StateFile = "wmi-state.txt";

		internal static List<ManagementObject> Instances(string className)
		{
			var list = new List<ManagementObject>();
			Dictionary<string, string> state = Load();
			switch (className.ToLowerInvariant())
			{
				case "win32_computersystem":
					string workgroup = state.ContainsKey("Workgroup") ? state["Workgroup"] : "WORKGROUP";
					list.Add(Make(className, "Name", Environment.MachineName, "PartOfDomain", false, "Domain", workgroup, "Workgroup", workgroup));
					break;
				case "win32_share":
					// Windows also lists its default administrative shares (such as C$, ADMIN$ and
					// IPC$) in Win32_Share, but this stub lists only the shares created through it
					// and kept in the state file.
					foreach (var kv in state.Where(kv => kv.Key.StartsWith("Share.")))
					{
						string[] pd = kv.Value.Split(new[] { '|' }, 2);
						list.Add(Make(className, "Name", kv.Key.Substring(6), "Path", pd[0], "Description", pd.Length > 1 ? pd[1] : "", "Type", 0u));
					}
					break;
				case "win32_networkadapterconfiguration":
					uint index = 0;
					foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
						if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
							list.Add(Adapter(className, index++, nic, state));
					break;
				case "win32_processor":
					list.Add(Make(className, "DeviceID", "CPU0", "ProcessorId", ProcessorId()));
					break;
				case "win32_logicaldisk":
					byte[] buf = new byte[256];
					if (statvfs(".", buf) != 0)
						throw new ManagementException("Generic failure");
					// struct statvfs of 64-bit Linux: f_fsid follows eight unsigned longs
					list.Add(Make(className, "DeviceID", "C:", "VolumeSerialNumber", BitConverter.ToUInt32(buf, 64).ToString("X8")));
					break;
				case "win32_baseboard":
					string board = ReadLine("/sys/class/dmi/id/board_serial");
					list.Add(Make(className, "Tag", "Base Board", "SerialNumber", string.IsNullOrEmpty(board) ? "None" : board));
					break;
				case "win32_physicalmedia":
					int drive = 0;
					foreach (string dev in Directory.GetDirectories("/sys/block").OrderBy(d => d))
					{
						string serial = ReadLine(Path.Combine(dev, "serial")) ?? ReadLine(Path.Combine(dev, "device/serial"));
						if (serial != null)
							list.Add(Make(className, "Tag", @"\\.\PHYSICALDRIVE" + drive++, "SerialNumber", serial));
					}
					break;
				default:
					throw new ManagementException("Invalid class");
			}
			return list;
		}

		internal static uint Invoke(ManagementObject target, string method, ManagementBaseObject args)
		{
			Dictionary<string, string> state = Load();
			uint ret;
			switch (target.ClassName.ToLowerInvariant() + "." + method.ToLowerInvariant())
			{
				case "win32_computersystem.rename":
					string name = Convert.ToString(args["Name"]);
					ret = name.Length > 0 && name.Length <= 15 && name.All(c => char.IsLetterOrDigit(c) || c == '-') && !name.All(char.IsDigit) ? 0u : 87u;
					if (ret == 0)
						state["ComputerName"] = name;
					break;
				case "win32_share.create":
					string share = "Share." + args["Name"];
					// This stub checks only for a duplicate name (22) and a missing folder (24).
					// Win32_Share.Create on Windows can also fail with other codes, such as 2 for
					// access denied.
					ret = state.Keys.Any(k => k.Equals(share, StringComparison.OrdinalIgnoreCase)) ? 22u
						: !Directory.Exists(Convert.ToString(args["Path"])) ? 24u : 0u;
					if (ret == 0)
						state[share] = args["Path"] + "|" + args["Description"];
					break;
				case "win32_share.delete":
					string key = state.Keys.FirstOrDefault(k => k.Equals("Share." + target.KeyValue, StringComparison.OrdinalIgnoreCase));
					if (key == null)
						throw new ManagementException("Not found");
					state.Remove(key);
					ret = 0;
					break;
				case "win32_networkadapterconfiguration.enablestatic":
					ret = Set(state, target, "IPAddress", args["IPAddress"], 70);
					if (ret == 0)
						ret = Set(state, target, "IPSubnet", args["SubnetMask"], 66);
					if (ret == 0)
						state[Id(target) + ".DHCPEnabled"] = "False";
					break;
				case "win32_networkadapterconfiguration.setgateways":
					ret = Set(state, target, "DefaultIPGateway", args["DefaultIPGateway"], 71);
					break;
				case "win32_networkadapterconfiguration.setdnsserversearchorder":
					ret = Set(state, target, "DNSServerSearchOrder", args["DNSServerSearchOrder"], 70);
					break;
				// On Windows, EnableDHCP switches the adapter back to DHCP. This stub only drops
				// the stored address, subnet and gateway and marks DHCP on, so the next query
				// reports the machine's live values for those.
				case "win32_networkadapterconfiguration.enabledhcp":
					foreach (string p in new[] { "IPAddress", "IPSubnet", "DefaultIPGateway" })
						state.Remove(Id(target) + "." + p);
					state[Id(target) + ".DHCPEnabled"] = "True";
					ret = 0;
					break;
				default:
					throw new ManagementException("Invalid method");
			}
			if (ret == 0)
				File.WriteAllLines(StateFile, state.Select(kv => kv.Key + "=" + kv.Value));
			return ret;
		}

		// a list of addresses, kept only if each one is an address (an empty or null list clears it)
		private static uint Set(Dictionary<string, string> state, ManagementObject nic, string property, object value, uint invalid)
		{
			string[] a = (string[])value ?? new string[0];
			IPAddress ip;
			if (!a.All(s => IPAddress.TryParse(s, out ip)))
				return invalid;
			state[Id(nic) + "." + property] = string.Join(",", a);
			return 0;
		}

		private static string Id(ManagementObject nic)
		{
			if (!nic.Values.ContainsKey("SettingID"))
				nic.Get();
			return (string)nic["SettingID"];
		}

		private static ManagementObject Adapter(string className, uint index, NetworkInterface nic, Dictionary<string, string> state)
		{
			IPInterfaceProperties ip = nic.GetIPProperties();
			var v4 = ip.UnicastAddresses.Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork).ToList();
			string mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
			bool dhcp;
			try { dhcp = ip.GetIPv4Properties().IsDhcpEnabled; }
			catch (NetworkInformationException) { dhcp = false; }
			ManagementObject o = Make(className, "Index", index,
				"SettingID", nic.Id, "ServiceName", nic.Name, "Description", nic.Description,
				"Caption", "[" + index.ToString("D8") + "] " + nic.Description,
				"MACAddress", mac.Length > 0 ? mac : null,
				"IPEnabled", v4.Count > 0 && nic.OperationalStatus != OperationalStatus.Down,
				"IPAddress", Strings(v4.Select(u => u.Address.ToString())),
				"IPSubnet", Strings(v4.Select(u => u.IPv4Mask.ToString())),
				"DefaultIPGateway", Strings(ip.GatewayAddresses.Where(g => g.Address.AddressFamily == AddressFamily.InterNetwork).Select(g => g.Address.ToString())),
				"DNSServerSearchOrder", Strings(ip.DnsAddresses.Select(d => d.ToString())),
				"DHCPEnabled", dhcp);
			foreach (var kv in state.Where(kv => kv.Key.StartsWith(nic.Id + ".")))
			{
				string property = kv.Key.Substring(nic.Id.Length + 1);
				o[property] = property == "DHCPEnabled" ? (object)bool.Parse(kv.Value) : Strings(kv.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			}
			return o;
		}

		private static string[] Strings(IEnumerable<string> items)
		{
			string[] a = items.ToArray();
			return a.Length > 0 ? a : null;
		}

		// Windows's ProcessorId: the CPUID signature (leaf 1, EDX then EAX), rebuilt from /proc/cpuinfo
		private static string ProcessorId()
		{
			string[] edxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
				"pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
			var info = new Dictionary<string, string>();
			foreach (string line in File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim().Length > 0))
			{
				string[] kv = line.Split(new[] { ':' }, 2);
				if (kv.Length == 2)
					info[kv[0].Trim()] = kv[1].Trim();
			}
			Func<string, uint> num = k => info.ContainsKey(k) ? uint.Parse(info[k]) : 0;
			uint family = num("cpu family"), model = num("model"), stepping = num("stepping");
			uint eax = stepping | (model & 0xF) << 4 | (family > 15 ? 15 : family) << 8 | (model >> 4) << 16 | (family > 15 ? family - 15 : 0) << 20;
			string[] flags = info.ContainsKey("flags") ? info["flags"].Split(' ') : new string[0];
			uint edx = 0;
			for (int bit = 0; bit < 32; bit++)
				if (edxFlags[bit].Length > 0 && flags.Contains(edxFlags[bit]))
					edx |= 1u << bit;
			return edx.ToString("X8") + eax.ToString("X8");
		}

		private static ManagementObject Make(string className, params object[] nameValues)
		{
			var o = new ManagementObject(className) { KeyName = (string)nameValues[0], KeyValue = Convert.ToString(nameValues[1]) };
			for (int i = 0; i < nameValues.Length; i += 2)
				o[(string)nameValues[i]] = nameValues[i + 1];
			return o;
		}

		private static Dictionary<string, string> Load()
		{
			var state = new Dictionary<string, string>();
			if (File.Exists(StateFile))
				foreach (string[] kv in File.ReadAllLines(StateFile).Select(l => l.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2))
					state[kv[0]] = kv[1];
			return state;
		}

		private static string ReadLine(string file)
		{
			try { return File.Exists(file) ? File.ReadAllText(file).Trim() : null; }
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int statvfs(string path, byte[] buf);
	}
}
