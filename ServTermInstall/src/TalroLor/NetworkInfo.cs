#region USINGS
using System;
using System.Net;
using System.Runtime.InteropServices;
#endregion

namespace TalroLor
{
    public static class NetworkInfo
    {
        public enum NetJoinStatus
        {
            /// <summary>
            /// These values must keep the order and numbers of the native NETSETUP_JOIN_STATUS
            /// enum, since NetGetJoinInformation writes the raw value.
            /// </summary>
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        [Flags]
        private enum JoinOptions
        {
            NETSETUP_JOIN_DOMAIN = 0x00000001,  // Move to domain join if not joined already
            NETSETUP_ACCT_CREATE = 0x00000002,  // Create the domain account for the computer 
            NETSETUP_ACCT_DELETE = 0x00000004,  // Delete the domain account for the computer 
            // 0x00000008 has been removed
            NETSETUP_WIN9X_UPGRADE = 0x00000010,  // Used to join the domain to simulate a Win9x upgrade
            NETSETUP_DOMAIN_JOIN_IF_JOINED = 0x00000020,  // Allow a join to a new domain even if already joined to a domain
            NETSETUP_JOIN_UNSECURE = 0x00000040,  // Unsecure join 
            NETSETUP_MACHINE_PWD_PASSED = 0x00000080,  // Machine password returned from NP
            NETSETUP_DEFER_SPN_SET = 0x10000000,  // Defers setting of SPNs to the post reboot phase of the join. 
        }

        #region imports

        /// <summary>
        /// NetGetJoinInformation allocates the domain string buffer, which must be freed with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private extern static int NetGetJoinInformation(
            String server,
            out IntPtr domain,
            out NetJoinStatus status);

        // For joinning domain 
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetJoinDomain(
            String lpServer,
            String lpDomain,
            String lpAccountOU,
            String lpAccount,
            String lpPassword,
            JoinOptions NameType);

        [DllImport("Netapi32.dll")]
        extern static int NetApiBufferFree(IntPtr Buffer);

        private const int ErrorSuccess = 0;

        #endregion


        /// <summary>
        /// This gets the current host IP addresses
        /// </summary>
        /// <param name="host">name of host to get</param>
        /// <returns>array of IP addresses or null when none found</returns>
        public static string[] GetIpAddressByName(string host)
        {
            System.Net.IPAddress[] addresses;

            // GetHostAddresses throws for an unknown host; null is returned only when the name
            // resolves to no addresses.
            addresses = System.Net.Dns.GetHostAddresses(host);
            int cnt = addresses.GetLength(0);
            if (cnt < 1)
                return null;
            string[] hostAdresses = new string[cnt];
            int n = 0;
            foreach (System.Net.IPAddress address in addresses)
            {
                hostAdresses[n] = address.ToString();
                n += 1;
            }
            return hostAdresses;
        }

        /// <summary>
        /// this gets the current name from an IP
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static string GetNameFromIp(string ipAddress)
        {
            System.Net.IPHostEntry hEntry = System.Net.Dns.GetHostEntry(ipAddress);

            return hEntry.HostName;
        }

        /// <summary>
        /// this gets the current host name.  We have found this is case sensitive always lower_case  
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            string h = "";
            try
            {
                h = System.Net.Dns.GetHostName();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                MyMessages.ErrMsg("Crashed in GetHostName:" + ex.Message);
            }
            return h;
        }

        /// <summary>
        /// this gets the host IP addresses 
        /// </summary>
        /// <returns></returns>
        public static string[] GetLocalIpAddresses()
        {
            IPHostEntry hostInfo;
            int i = 0;
            // An empty name resolves the local host, so the result may include IPv6 and
            // loopback-adjacent addresses in resolver order.
            hostInfo = Dns.GetHostEntry("");
            int n = hostInfo.AddressList.GetLength(0);
            string[] ipAddresses = new string[n];
            foreach (IPAddress address in hostInfo.AddressList)
            {
                ipAddresses[i++] = address.ToString();
            }
            return ipAddresses;
        }

        /// <summary>
        /// EM3 - 1505
        /// LM3 - 880
        /// BG2 - 356
        /// SB2 - 190
        /// gets the local machines name
        /// </summary>
        /// <param name="type">returns "" for unjoined, 
        /// "WORKGROUP" for workgroup, "DOMAIN" for a domain join</param>
        /// <returns>name of host</returns>
        public static string GetJoinName(out string type)
        {
            string name = "";
            string server = null;  // The server to perform the operation on.  null is for local host
            IntPtr pBuff = IntPtr.Zero;
            NetJoinStatus status = NetJoinStatus.NetSetupUnknownStatus;
            try
            {
                type = "";
                // A null server queries the local machine.
                int returnValue = NetGetJoinInformation(server, out pBuff, out status);

                if (returnValue == ErrorSuccess)
                {
                    switch (status)
                    {
                        case NetJoinStatus.NetSetupUnjoined:
                            break; // Unjoined
                        case NetJoinStatus.NetSetupWorkgroupName:
                            type = "WORKGROUP";
                            name = Marshal.PtrToStringAuto(pBuff);
                            break;
                        case NetJoinStatus.NetSetupDomainName:
                            type = "DOMAIN";
                            name = Marshal.PtrToStringAuto(pBuff);
                            break;
                        default:
                            // "?" marks an unknown status while name stays "".
                            type = "?";
                            break;
                    }
                }
            }
            finally
            {
                // The buffer is freed in finally so it is released even if converting the string
                // throws.
                if (pBuff != IntPtr.Zero)
                    NetApiBufferFree(pBuff);
            }

            return name;
        }

        /// <summary>
        /// This joins a computer to a domain
        /// </summary>
        /// <param name="server">This is null</param>
        /// <param name="domain">The name of the domain to be joined</param>
        /// <param name="OU">The OU</param>
        /// <param name="account">The Account making the request</param>
        /// <param name="password">The password of the account making the request</param>
        /// <returns></returns>
        public static int domainJoin(string server, string domain, string OU, string account, string password)
        {
            // -1 means the call threw; any other value is the NetJoinDomain error code, 0 being
            // success.
            int netStatus = -1;
            try
            {
                JoinOptions joinFunc = new JoinOptions();
                // NETSETUP_JOIN_DOMAIN makes it a domain join; without it the call joins a
                // workgroup named after the domain.
                joinFunc = JoinOptions.NETSETUP_JOIN_DOMAIN;  // https://msdn.microsoft.com/en-us/library/windows/desktop/aa370431(v=vs.85).aspx
                netStatus = NetJoinDomain(server, domain, OU, account, password, joinFunc);
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in domainjoin:" + ex.Message);
            }

            return netStatus;
        }
    }
}
