/*
 * Adds a program to the Windows firewall by running netsh hidden with a 2.5-second timeout. It
 * first lists the existing rules. When the output mentions both the description and the path, the
 * program counts as already allowed; otherwise an inbound allow rule is added. isWin7 selects
 * between the advfirewall syntax and the older firewall allowedprogram syntax, and each has its
 * own success text.
 */
using System.Reflection;
using log4net;

namespace TalroLor
{
    class FireWall
    {
        /// <summary>
        /// Passes the four arguments straight to MyProcesses.RunCmd.
        /// </summary>
        public static string RunCmd(string cmdLine, string cmdParms, bool hide, int timeOutMSec)
        {
            return MyProcesses.RunCmd(cmdLine, cmdParms, hide, timeOutMSec);
        }

        public static bool AddToFirewall(string path, string desc, bool isWin7)
        {
            bool ret = false;
            string sres;
            string sapp = "netsh.exe";        // path for XP is windows/system 32

            path = path.Replace('/', '\\');
            if (path.IndexOf('/') > 0)
            {
                MyMessages.ErrMsg("ERROR STILL HAS THE /");
            }
            // Double quotes are stripped because both values are placed inside quoted netsh
            // arguments.
            path = path.Replace("\"", "");
            desc = (desc ?? "").Replace("\"", "");

            if (isWin7)
            {
                string sparm = "advfirewall firewall show rule name=\"" + desc + "\" verbose";
                sres = MyProcesses.RunCmd(sapp, sparm, true, 2500, true, false, 5);
                if (sres.IndexOf(desc, System.StringComparison.OrdinalIgnoreCase) > 0 &&
                    sres.IndexOf(path, System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    MyMessages.LogMsg("Rule " + desc + " " + path + " already exists");
                    ret = true;
                }
                else
                {

                    // The rule allows inbound traffic for the program on the private profile only.
                    // Success is judged by the trimmed output ending in "Ok.".
                    string sparm2 = "advfirewall firewall add rule name=\"" + desc 
                        + "\" dir=in action=allow program=\"" + path + "\" enable=yes profile=private ";
                    sres = RunCmd(sapp, sparm2, true, 2500);
                    if (sres.Trim().EndsWith("Ok."))
                    {
                        ret = true;
                        MyMessages.LogMsg(path + " added to firewall");
                    }
                    else
                        MyMessages.LogMsg("Cannot add " + desc + " " + path + " to firewall\r\nres=" + sres);
                }
            }
            else
            {
                string sparm = "firewall show allowedprogram";
                sres = MyProcesses.RunCmd(sapp, sparm, true, 2500, true, false, 5);
                if (sres.IndexOf(desc, System.StringComparison.OrdinalIgnoreCase) > 0 &&
                    sres.IndexOf(path, System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    MyMessages.LogMsg("Rule " + desc + " " + path + " already exists");
                    ret = true;
                }
                else
                {

                    // The older syntax reports success with output that starts with "Ok"; any
                    // other output is logged in full.
                    string sparm2 = "firewall add allowedprogram \"" + path + "\" \"" + desc + "\" ENABLE";
                    sres = RunCmd(sapp, sparm2, true, 2500);
                    if (sres.StartsWith("Ok"))
                    {
                        logger.Debug("(" + path + ":" + desc + ") added to firewall exemptions");
                        ret = true;
                    }
                    else
                        MyMessages.LogMsg("Cannot add " + desc + " " + path + " to firewall\r\nres=" + sres);
                }
            }
            return ret;
        }

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }



}
