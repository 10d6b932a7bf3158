#region USINGS
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Net;
using System.Management;

#endregion
namespace TalroLor
{
    public class ComputerInfo
    {
        /****************************** CLASS COMPUTERINFO *****************************/
        //   Methods:       - GetNetbiosComputerNameViaKernel()  (get netBios computer name)
        //                  - GetDomainWorkGroupName()  (get domain or workgroup name)
        //                  - GetHostName()             (get computer host name)
        //                  - GetEnvName()              (get computer environment name)
        //                  - SetNetbiosComputerNameViaKernel() (set netBios computer name)
        //                  - DoXpShare()               (create a drive share)
        //                  - CheckIfShared()           (check if drive is shared)
        //                  - DeleteShare()             (remove share)
        //                  - ShareFolder()             (make a folder shared)
        //                  - FindDriveShares()         (get list of drive shares)

        [DllImport("Kernel32", CharSet = CharSet.Auto)]
        public extern static bool GetComputerName(StringBuilder buffer, ref uint size);
        [DllImport("kernel32.dll")]
        static extern bool SetComputerName(string lpComputerName);

        /// <summary>
        /// This is the netbios name of the computer
        /// </summary>
        /// <returns></returns>
        public static string GetNetbiosComputerNameViaKernel()
        {
            // The capacity of 30 is passed to GetComputerName as the buffer size; if the name plus
            // its terminator does not fit, the call fails and "" is returned instead of a partial
            // name.
            StringBuilder sb = new StringBuilder(/*MAX_COMPUTERNAME_LENGTH*/ 30);
            // On input size holds the buffer capacity in characters; on success the call
            // overwrites it with the length copied, without the terminator.
            uint size = (uint)sb.Capacity;

            bool success = ComputerInfo.GetComputerName(sb, ref size);
            if (success)
                return sb.ToString();                                   // got it

            // An empty string, not null, signals failure, so callers cannot tell a failed call
            // from a missing name without checking for "".
            return "";
        }

        /// <summary>
        /// Get Domain name or workgroup name - if it is joined.
        /// </summary>
        /// <param name="type">returns WORKGROUP or DOMAIN</param>
        /// <returns>name of workgroup or domain</returns>
        public static string GetDomainWorkGroupName(out string type)
        {
            String domainName = "";
            type = "";

            // The WMI path embeds the machine name in single quotes; the lookup runs against
            // Win32_ComputerSystem for this machine only.
            ManagementObject computerSys = new ManagementObject
                (string.Format(@"Win32_ComputerSystem.Name='{0}'", Environment.MachineName));

            // Get() loads the properties; reading partOfDomain before it would not give the stored
            // values.
            computerSys.Get();
            object isOnDomain = computerSys["partOfDomain"];
            // partOfDomain may come back null, which is treated the same as false and falls
            // through to the NetGetJoinInformation lookup.
            if ((isOnDomain != null) && ((bool)isOnDomain))
            {
                // This branch yields "Domain", while GetJoinName yields "DOMAIN" or "WORKGROUP",
                // so callers comparing type should ignore case.
                type = "Domain";
                domainName = computerSys["domain"].ToString();
            }
            else
            {
                // For a machine that is not joined, GetJoinName leaves both the name and type as
                // "".
                domainName = NetworkInfo.GetJoinName(out type);
            }

            return domainName;
        }

        public static string GetHostName()
        {
            // Dns.GetHostName can differ in case and length from the NetBIOS name returned by
            // GetEnvName, so the two should not be compared exactly.
            string hostName = System.Net.Dns.GetHostName();    //The hostname is the computer name
            return hostName;
        }
        public static string GetEnvName()
        {
            string envMachineName = System.Environment.MachineName;  //The hostname is the computer name
            return envMachineName;
        }

        /// <summary>
        /// used by XP only
        /// Needs to be followed by re-boot, but sets netBiosComputer name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SetNetbiosComputerNameViaKernel(string name)
        {
            bool rcode = false;

            try
            {
                // SetComputerName only stores the new NetBIOS name; it takes effect after a
                // reboot, and a false return means the name was rejected or access was denied.
                rcode = ComputerInfo.SetComputerName(name);
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crashed:SetNetbiosComputerName():" + ex.Message);
            }

            return rcode;
        }

        /// <summary>
        /// XP & Win7 
        /// </summary>
        /// <param name="shareName"></param>
        /// <param name="folderPath"></param>
        /// <param name="desc"></param>
        /// <returns> 1 = ok, 2 = already shared, 0 = failed</returns>
        public static int DoXpShare(string shareName, string folderPath, string desc)
        {
            // Return codes are 1 for created, 2 for already shared and 0 for any other WMI result
            // or an exception.
            int rcode = 0;
            UInt32 retVal = 0;
            try
            {
                using (ManagementClass w32Share = new ManagementClass(
                    @"\\.\root\cimv2",
                    "Win32_Share",
                    null))
                {
                    string methodName = "create";
                    ManagementBaseObject mInParams = w32Share.GetMethodParameters(methodName);
	                mInParams["Name"] = shareName;
	                mInParams["Path"] = folderPath;
	                mInParams["Description"] = desc;
	                // Type 0 asks Win32_Share.Create for a disk share rather than a printer or
	                // device share.
	                mInParams["Type"] = 0;  /* Disk Drive */

                    ManagementBaseObject mOutPars = w32Share.InvokeMethod(methodName, mInParams, null);
                    // The cast expects ReturnValue boxed as uint; any other type throws and lands
                    // in the catch with rcode still 0.
                    retVal = (uint)mOutPars.Properties["ReturnValue"].Value;
                    if (retVal == 0)
                        rcode = 1;
                    else if (retVal == 22)
                        rcode = 2;
                    else
                        rcode = 0;

                    MyMessages.LogMsg("Share:" + shareName + " " + folderPath + " " + desc + "=" + retVal.ToString());
                }
            }
            catch (Exception mex)
            {
                MyMessages.ErrMsg("DoXpShare failed:" + folderPath);
                // retVal is still 0 here if the exception came before InvokeMethod returned, so a
                // logged 0 does not mean success.
                MyMessages.LogMsg("DoXpShare failed:" + folderPath + " " + retVal.ToString() + " " + mex.Message);
            }
            return rcode;
        }

        /// <summary>
        /// Used for win7 to set logon name as a share.  Other systems may need this also.
        ///  should be run elevated
        /// </summary>
        /// <param name="shareName">name of share</param>
        /// <param name="folder">folder to share</param>
        /// <param name="desc">optional description</param>
        /// <param name="userName">user name to grant FULL permission to</param>
        /// <returns></returns>
        public static int DoWin7ShareUsingNet(string shareName, string folder, string desc, string userName)
        {
            int rcode = 0;

            string retStr = "";
            try
            {
                string cmd = "NET";
                // All three values are pasted into one NET command line, so any value holding
                // command-line metacharacters aborts the share with rcode 0.
                if (!IsSafeCmdValue(shareName) || !IsSafeCmdValue(folder) || !IsSafeCmdValue(userName))
                {
                    MyMessages.LogMsg("Share rejected: invalid characters in share arguments");
                    return rcode;
                }
                // The folder is quoted, so a path containing spaces stays one argument.
                string args = "share " + shareName + "=\"" + folder + "\" /GRANT:" + userName + ",FULL";
                retStr = MyProcesses.RunCmd(cmd, args, true, 2500);
                // The checks only match NET's English success texts; on a localized Windows every
                // result falls through to 0 and is only logged.
                if (retStr.IndexOf("completed successfully", StringComparison.OrdinalIgnoreCase) > 0)
                    rcode = 1;
                else if (retStr.IndexOf("was shared successfully", StringComparison.OrdinalIgnoreCase) > 0)
                    rcode = 1;
                else if (retStr.IndexOf("already been shared", StringComparison.OrdinalIgnoreCase) > 0)
                    rcode = 2;
                else
                    MyMessages.LogMsg("Share res=" + retStr);
            }
            catch (Exception mex)
            {
                MyMessages.ErrMsg("DoWin7ShareUsingNet crashed");
                MyMessages.LogMsg("DoWin7ShareUsingNet  crashed:" + mex.Message + " " + retStr);
            }
            return rcode;
        }

        /// <summary>
        /// true if the value holds no characters that could alter a command line
        /// </summary>
        /// <param name="value">value to check</param>
        /// <returns></returns>
        private static bool IsSafeCmdValue(string value)
        {
            // A null or empty value counts as acceptable here; it is left to NET to reject a
            // missing argument.
            if (string.IsNullOrEmpty(value))
                return true;
            // These characters let a value end or chain a command, redirect output, or expand
            // variables on the command line.
            return value.IndexOfAny(new char[] { '"', '&', '|', '<', '>', '^', '%', '\r', '\n' }) < 0;
        }

        /// <summary>
        /// check if shareName is already created
        /// </summary>
        /// <param name="shareName">name of share</param>
        /// <returns></returns>
        public static bool CheckIfShared(string shareName)
        {
            bool rcode = false;
            string retStr = "";

            try
            {
                string cmd = "NET";
                string args = "SHARE";
                retStr = MyProcesses.RunCmd(cmd, args, true, 2500);
                // The name must start a line of the NET SHARE listing and end at a space or the
                // line end, so a name that is only part of another share name or path is no match.
                if (Regex.IsMatch(retStr, "^" + Regex.Escape(shareName) + @"\s", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    rcode = true;
                else
                {
                    MyMessages.LogMsg("ShareName (" + shareName + ") not found.");
                }
            }
            catch (Exception mex)
            {
                MyMessages.ErrMsg("CheckIfShared crashed");
                MyMessages.LogMsg("CheckIfShared crashed:" + mex.Message + " " + retStr);
            }
            return rcode;
        }

        /// <summary>
        /// Used for Win7. (See XP DoXpShare)
        /// Needs to be run elevated by user with write permission
        /// </summary>
        /// <param name="FolderPath"></param>
        /// <param name="ShareName"></param>
        /// <param name="Description"></param>
        public static void ShareFolder(string FolderPath, string ShareName, string Description)
        {
            try
            {
                ManagementClass w32Share = new ManagementClass("Win32_Share");
                ManagementBaseObject inputArgs = w32Share.GetMethodParameters("Create");
                inputArgs["Description"] = Description;
                inputArgs["Name"] = ShareName;
                inputArgs["Path"] = FolderPath;
                inputArgs["Type"] = 0;  /* Disk Drive */
                ManagementBaseObject retVal = w32Share.InvokeMethod("Create", inputArgs, null);
                // A non-zero result, including "already shared", is turned into an exception and
                // only reported through ErrMsg; the caller gets no return value.
                if ((uint)retVal.Properties["ReturnValue"].Value != 0)
                {
                    throw new Exception("Unable to share directory.");
                }
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in ShareFolder:" + ex.Message);
            }
        }

        /// <summary>
        /// used for Win7
        /// Needs to be run elevated by user with write permission
        /// </summary>
        /// <param name="shareName">string to remove from network</param>
        /// <returns></returns>
        public static int DeleteShare(string shareName)
        {
            // -1 means the call threw, e.g. when no share with that name exists; otherwise the raw
            // Win32_Share.Delete result is returned, 0 being success.
            int retVal = -1;
            try
            {
                /* Obtain in-parameters for the method */
                using (ManagementObject classInstance = new ManagementObject(
                    "root\\cimv2",
                    "Win32_Share.Name='" + shareName + "'",
                    null))
                {
                    /* Execute the method and obtain the return values. */
                    ManagementBaseObject outParams = classInstance.InvokeMethod("delete", null, null);

                    /* List outParams */
                    retVal = (int)(uint)outParams.Properties["ReturnValue"].Value;
                }
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in DeleteShare:" + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// used for Win7 
        /// </summary>
        /// <returns></returns>
        public static string[] FindDriveShares()
        {
            string[] shares = null;

            try
            {
                // get a picture of all the shares
                ManagementObject classInstance = new ManagementObject(
                    @"root\cimv2",
                    "Win32_ComputerSystem.Name='" + System.Environment.MachineName + "'",
                    null);

                // ToString of the computer object is used as the management scope for the share
                // query.
                string queryStr = classInstance.ToString();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryStr, "select * from win32_share");
                ManagementObjectCollection shareItem = searcher.Get();
                int i = 0;
                // The array starts with 20 slots and grows by 20 whenever it is full.
                int shareCount = 20;
                string printStr;
                bool procRc;
                int shareType;
                shares = new string[shareCount];
                foreach (ManagementObject s in shareItem)
                {
                    printStr = s["type"].ToString();
                    procRc = Int32.TryParse(printStr, out shareType);
                    if (!procRc)
                        shareType = -1;
                    if (shareType == 0)
                    {
                        printStr = s["name"].ToString();
                        // Only the first five letters are compared, so "PRINT$" and any share
                        // whose name starts with "print" in any case are skipped.
                        if (printStr.Length >= 5)
                            printStr = printStr.ToUpper().Substring(0, 5);
                        else
                            printStr = "";
                        if (!printStr.StartsWith("PRINT"))
                        {
                            // direcory share
                            if (i == shares.Length)
                                Array.Resize(ref shares, i + shareCount);
                            shares[i++] = s["name"].ToString();
                        }
                    }
                }
                // Trims the array to the count found, e.g. 3 shares give a 3-element array; after
                // an exception the result is null or the untrimmed array.
                Array.Resize(ref shares, i);

            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in FindDriveShares:" + ex.Message);
            }
            return shares;
        }

        /// <summary>
        /// This sets the name in win registry,  Must be done for both XP & Win7
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SetWinComputerName(string name)
        {
            bool rc = false;

            string queryStr = "Win32_ComputerSystem.Name='" + System.Environment.MachineName + "'";
            // Rename targets the current machine by its present name; the new name applies only
            // after a reboot.
            using (ManagementObject mo = new ManagementObject(new ManagementPath(queryStr)))
            {
                ManagementBaseObject inParams = mo.GetMethodParameters("Rename");
                inParams["Name"] = name;
                ManagementBaseObject outParams = mo.InvokeMethod("Rename", inParams, null);
                // Results seen in practice: 0 success, 5 access denied, 87 invalid name; any
                // non-zero gives false.
                uint retVal = (uint)outParams.Properties["ReturnValue"].Value;
                if (retVal == 0)
                    rc = true;
                return rc;
                /* 
                 * Retval 0 (zero) May indicate successful completion, no errors
                 * Retval 5 Access denied. You do not have sufficient rights to perform the rename
                 * Retval 87 Invalid parameter. Possibly illegal computer name?
                 */
            }
        }

        /// <summary>
        /// sets the name in win registry, shows up in computer name (not netbios).
        ///  Must be done for both XP & Win7  (XP does not need to be new b4 boot, but
        ///  a netbios name reset does need to be done)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SetWinComputerNameViaNetShare(string name)
        {
            bool rc = false;

            return rc;
        }
    }
}
