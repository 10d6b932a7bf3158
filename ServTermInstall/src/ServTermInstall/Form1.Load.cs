/*
 * Drives the installer form from start-up through its field handlers. Form1_Load gathers settings
 * from the ServerSetup instance, registry values and install.dat under the app root. It fills the
 * form's boxes, insists on a workgroup machine, picks a local IP address and loads the template
 * list. It then opens a tab page chosen from command-line switches and the state of any earlier
 * install. The name, IP and DHCP handlers prompt before changing the machine and fall back to
 * origComputerName, origIpAddress and isOrigIpAddressStatic, which Form1_Load sets first. Other
 * helpers write ini entries and an uninstall batch file, list installed programs from the
 * registry, and probe PostgreSQL passwords by running commands.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;



namespace ServTermInstall
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Looks at every command-line argument, including element 0 (the program path), after
        /// lower-casing it. Any argument that starts with "-showmsi" clears quietInstallStr.
        /// Form1_Load calls this before reading anything else.
        /// </summary>
        void CheckParams()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            if (args == null) return;

            for (int i = 0; i < args.Length; i++)
            {
                string param = args[i].ToLower();


                // This is a prefix match, so "-showmsi" followed by more text also clears
                // quietInstallStr, unlike the exact matches used later in Form1_Load.
                if (param.StartsWith("-showmsi")) quietInstallStr = "";
            }
        }

        public void SavePathToInstaller(string uninstpath)
        {
            try
            {
                string insdir = System.IO.Path.Combine(Hula.Paths.AppRootDir, "install");
                string fname = insdir + "\\uninstall.bat";

                // Extract the file name
                int lastBslash = uninstpath.LastIndexOf('\\');
                // Swaps the file name for ServTermInstall.exe while keeping the folder. For
                // example, "C:\a\b\setup.exe" becomes "C:\a\b\ServTermInstall.exe". A path with no
                // backslash, or one only at index 0, is written unchanged.
                if (lastBslash > 0) uninstpath = uninstpath.Substring(0, lastBslash + 1) + "ServTermInstall.exe";

                // Create a file to write to.
                System.IO.TextWriter tw = new System.IO.StreamWriter(fname);
                string curdir = System.IO.Directory.GetCurrentDirectory();

                // The batch file has exactly two lines: a remark and the quoted command. The
                // StreamWriter replaces any existing file rather than appending to it.
                tw.WriteLine("REM **DO NOT DELETE**");
                tw.WriteLine("\"" + uninstpath + "\" -uninstall");

                tw.Close();
            }
            catch (System.Exception ex)
            {
                logger.Error("Cannot save path to installer" + ex.Message);
            }
        }

        /// <summary>
        /// Points the POS at the server: the server's address goes into WPOS.ini ([SERVER]
        /// IPADDRESS). On the server that is the address of this machine, on a terminal the T1
        /// name.
        /// </summary>
        private bool UpdateWposIni()
        {
            // In server mode the address typed in tbIPAddress is used; on a terminal the T1 name
            // is used instead.
            string server = IsServerInstallMode() ? tbIPAddress.Text.Trim() : GetT1Name();
            // A blank value falls back to this machine's host name, so IPADDRESS is never written
            // empty.
            if (server.Length < 1) server = TalroLor.ComputerInfo.GetHostName();
            TalroLor.WposIni wposIni = TalroLor.WposIni.GetInstance();
            PutIniValue(wposIni, "SERVER", "IPADDRESS", server);
            // Success means save returned 0; any other return code gives false.
            return wposIni.save() == 0;
        }

        /// <summary>
        /// Maps this terminal number to this computer's name in termmap.ini ([TERMMAP] T&lt;n&gt;=name).
        /// A pending rename counts as the name.
        /// </summary>
        private bool UpdateTermMapIni()
        {
            // For example, if GetTermNo returns 3 and newComputerNameChangeTo holds "POS3", the
            // entry written is T3=POS3.
            string name = isEmptyString(newComputerNameChangeTo) ? TalroLor.ComputerInfo.GetHostName() : newComputerNameChangeTo;
            TalroLor.GenericIni termMap = LoadIni(Path.Combine(appRootDir, "termmap.ini"));
            PutIniValue(termMap, "TERMMAP", "T" + GetTermNo(), name);
            return termMap.save() == 0;
        }

        /// <summary>
        /// Tells the hardware monitor which station this is ("SERVER" or "T&lt;n&gt;").
        /// </summary>
        private bool UpdateHardwareMonitorSetupIni(string termId)
        {
            TalroLor.GenericIni hwIni = LoadIni(Path.Combine(appRootDir, "hardwaremonitorsetup.ini"));
            PutIniValue(hwIni, "SETUP", "TERMINAL", termId);
            return hwIni.save() == 0;
        }

        /// <summary>
        /// Creates the ini object for the path in every case, but calls load only when the file
        /// exists. A missing file therefore gives an ini with nothing loaded, and the values put
        /// into it are the only content.
        /// </summary>
        private static TalroLor.GenericIni LoadIni(string fname)
        {
            TalroLor.GenericIni ini = new TalroLor.GenericIni(fname);
            if (File.Exists(fname)) ini.load();
            return ini;
        }

        /// <summary>
        /// SetSectionKeyValue adds no section, so a missing one is appended here with its key.
        /// </summary>
        private static void PutIniValue(TalroLor.GenericIni ini, string section, string key, string val)
        {
            // When SetSectionKeyValue reports success, the key has been handled inside an existing
            // section and nothing is appended.
            if (ini.SetSectionKeyValue(section, null, key, val)) return;
            // The new section goes at the end of the list as raw text. For example, section SETUP,
            // key TERMINAL and value T2 add the lines "[SETUP]" and "TERMINAL=T2".
            ini.list.Add("[" + section + "]");
            ini.list.Add(key + "=" + val);
        }
        /// <summary>
        /// Runs in a fixed order: parameters, paths, registry values, install.dat, previous-install
        /// flags, network checks, template download, prefilled passwords and options, then choice
        /// of start page. A domain machine or a failed template download ends it early, and
        /// doingInit is cleared only when it reaches the end.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Lays out the controls before any of them are filled.
            Form1_Resize(null, null);
            // Must come before any install work so that quietInstallStr already reflects
            // "-showmsi".
            CheckParams();

            logger.Debug("Hula Setup v 1.1.2 " + szCompileDtTm);

            // get the parms from file or regkey if they exist
            instance = ServerSetup.getInstance();

            // Paths from ServerSetup pass through AddSlash. appRootDir feeds the install.dat
            // location below and the termmap and hardware-monitor ini helpers.
            repoRootExe = AddSlash(instance.RepoRootExe);
            repoRootTemplate = AddSlash(instance.RepoRootSchema);
            outPath = AddSlash(instance.OutPath);
            appRootDir = AddSlash(instance.AppRootDirSlash);
            dataRootDir = AddSlash(instance.DataRootDirSlash);

            isTestDllMode = instance.isTestDllMode;

            // Starts from the first template. A stored template number in install.dat, or the list
            // restored by GetTemplateNames, can replace this choice later.
            if (cmbRestType.Items.Count > 0) cmbRestType.SelectedIndex = 0;

            // The loop clears the caption of every tab page.
            int maxTabpages = tabControl1.TabCount;
            for (int i = 0; i < maxTabpages; i++)
            {
                tabControl1.TabPages[i].Text = "";
            }


            // Registry values take priority over install.dat. A non-empty value fills both copies
            // of its box and disables them, and the later install.dat reads only fill boxes that
            // are still enabled.
            regAltaId = IxraNor.RegAccess.Get("AltId");
            regApiKey = IxraNor.RegAccess.Get("ApiKey");
            regLocnId = IxraNor.RegAccess.Get("LocnId");

            regOldSqlRootPass = IxraNor.RegAccess.Get("SR_ZERO");

            // Try to find the sql exe path
            mysqlExePath = TalroLor.MyIO.GetPostgresExePath('\0');
            // A known ID also hides the links that lead to the sign-up page.
            if (regAltaId.Length > 0)
            {
                tbGaltenixId2.Text = tbGaltenixId.Text = regAltaId;
                tbGaltenixId2.Enabled = tbGaltenixId.Enabled = false;
                lbNoGaltenixId2.Visible = lbNoGaltenixId.Visible = false;
            }
            if (regApiKey.Length > 0)
            {
                tbGaltenixKey2.Text = tbGaltenixKey.Text = regApiKey;
                tbGaltenixKey2.Enabled = tbGaltenixKey.Enabled = false;
            }
            if (regAltaPassword.Length > 0)
            {
                tbGaltenixPassword.Text = regAltaPassword;
                tbGaltenixPassword.Enabled = false;
            }
            if (regLocnId.Length > 0)
            {
                tbLocn2.Text = tbLocn.Text = regLocnId;
                tbLocn2.Enabled = tbLocn.Enabled = false;
            }
            // The SQL password is filled in here but not locked. Locking depends on
            // mySqlPassIsFromReg further down.
            if (regOldSqlRootPass.Length > 0)
            {
                tbMySqlPassword2.Text = tbMySqlPassword.Text = regOldSqlRootPass;
            }

            // install.dat lives in the "install" folder under appRootDir, the same folder
            // SavePathToInstaller writes to when both roots match.
            iniPath = Path.Combine(appRootDir, "install/");
            iniFname = Path.Combine(iniPath, "install.dat");
            // A folder created just now cannot hold install.dat, so the file is read only when the
            // folder already existed and the file is found.
            if (!Directory.Exists(iniPath)) Directory.CreateDirectory(iniPath);
            else if (DoesFileExist(iniFname))
            {
                iniFile.ReadIni(iniFname, true);
            }
            // result reports that a previous installation was found. The four out flags drive
            // which page opens and which boxes are locked.
            bool result = hasAnInstallation(out bHasPartialInstall, out bIsServerInstall, out bInstallWasSuccessful, out bRepairDatabase);

            if (result)
            {
                if (bIsServerInstall) cbHaveServer.Checked = true;
            }

            // When the last setup recorded success and TEMPLATE is a valid index into
            // cmbRestType2, both combos select it and are locked. For example, TEMPLATE=2 with
            // five items selects item 2 and disables both combos.
            if (iniFile.IniReadBool("SETUP", "RESULT"))
            {
                string strTmplt = iniFile.IniReadValue("SETUP", "TEMPLATE");
                int templateNo;
                if (!isEmptyString(strTmplt) &&
                    int.TryParse(strTmplt, out templateNo))
                {
                    if (templateNo > -1 && templateNo < cmbRestType2.Items.Count)
                    {
                        cmbRestType.SelectedIndex = cmbRestType2.SelectedIndex = templateNo;
                        cmbRestType.Enabled = cmbRestType2.Enabled = false;
                    }
                }
            }
            // This runs whether or not SETUP/RESULT is true; a stored number out of the list's range
            // is ignored.
            string s = iniFile.IniReadValue("SETUP", "TEMPLATE");
            int no;
            if (int.TryParse(s, out no) && no > -1 && no < cmbRestType2.Items.Count)
            {
                cmbRestType.SelectedIndex = cmbRestType2.SelectedIndex = no;
            }

            // Set up domain and workgroup settings
            networkJoinName = TalroLor.ComputerInfo.GetDomainWorkGroupName(out networkJoinType);

            // Hula is suitable for workgroup environments only. right now, currently
            if (networkJoinType.Equals("WORKGROUP"))
            {
                isJoinTypeWorkGroup = true;
            }
            else
            {
                MessageBox.Show("HulaPOS does not currently support a domain installation");
                isJoinTypeWorkGroup = false;
                return;
            }

            // Capitalizes the join type for display, so "WORKGROUP" becomes "Workgroup".
            lbWorkGroupOrDomain.Text = networkJoinType.Substring(0, 1).ToUpper() + networkJoinType.Substring(1).ToLower();
            // Right-aligns the label so it ends 10 pixels left of the name box.
            lbWorkGroupOrDomain.Left = tbDomainWorkGrp.Left - 10 - lbWorkGroupOrDomain.Width;
            tbDomainWorkGrp.Text = networkJoinName;
            tbDomainWorkGrp.Enabled = false;

            // Get the IP address from our network card
            origIPAddresses = TalroLor.NetworkInfo.GetLocalIpAddresses();
            int ixIpAddr, maxIpAddresses;
            maxIpAddresses = origIPAddresses.GetLength(0);
            // The address boxes and origIpAddress are filled when an address is found; with none
            // they keep their designer values and origIpAddress is not set by this block.
            if (maxIpAddresses > 0)
            {
                // If the ip addresses are garbage, favor the valid one
                for (ixIpAddr = 0; ixIpAddr < maxIpAddresses; ixIpAddr++)
                {
                    string ipAddr = origIPAddresses[ixIpAddr];
                    int slen = 4;
                    int i;
                    for (i = 0; i < slen; i++)
                    {
                        if (i < 3)
                        {
                            if (ipAddr[i] < '0' || ipAddr[i] > '9') break;
                        }
                        else
                        {
                            if (ipAddr[i] != '.') break;
                        }
                    }
                    // i reaches 4 only when all four checks pass. Breaking here keeps ixIpAddr on
                    // the matching entry.
                    if (i >= slen) break;
                }
                // If no address matches the pattern, the first address in the list is used.
                if (ixIpAddr >= maxIpAddresses) ixIpAddr = 0;

                // origIpAddress is the value the IP and DHCP handlers later compare against and
                // restore.
                tbIPAddress2.Text = tbIPAddress.Text = origIpAddress = origIPAddresses[ixIpAddr];
                if (maxIpAddresses > 1) lbMultiIP.Text = "Multiple IP Addresses detected!";
            }
            else lbMultiIP.Text = "";

            // Get the DNS addresses from network card
            string[] dnsAddresses = TalroLor.NicInfo.GetDnsAddresses();
            // With no DNS addresses the adapter is treated as static; otherwise the NIC is asked
            // whether it uses DHCP.
            if (dnsAddresses.GetLength(0) < 1) cbDHCP.Checked = false;
            else cbDHCP.Checked = TalroLor.NicInfo.isUsingDHCP();

            // Records the starting mode so that cbChangeIpAddress_CheckedChanged can put cbDHCP
            // back when its box is unchecked.
            if (cbDHCP.Checked) isOrigIpAddressStatic = false;
            else isOrigIpAddressStatic = true;

            cbDHCP.Enabled = false;
            if (cbDHCP.Checked) tbIPAddress.Enabled = false;

            origDNSAddresses = TalroLor.NicInfo.GetDnsAddresses();

            // setup passwords
            char starChar = '*';
            // Masks all six password boxes with '*'. checkBox1_CheckedChanged switches this mask
            // on and off later.
            tbMySqlPassword2.PasswordChar = tbMySqlPassword.PasswordChar = tbPosUserPassword2.PasswordChar =
                tbRetypedPassword2.PasswordChar = tbPosUserPassword.PasswordChar =
                tbRetypedPassword.PasswordChar = starChar;

            // GetTemplateNames returns false when the schema list cannot be downloaded or an
            // exception occurs. The thread then exits and the remaining setup is skipped.
            if (!GetTemplateNames())
            {
                MessageBox.Show("Please check connection to the internet");
                Application.ExitThread();
            }
            else
            {
                // grab all the previous values we can from the install file
                if (regOldSqlRootPass.Length > 0)
                {
                    tbMySqlPassword2.Text = tbMySqlPassword.Text = regOldSqlRootPass;
                }
                else
                {
                    tbMySqlPassword2.Text = tbMySqlPassword.Text = iniFile.IniReadValue("SQL", "PASS");
                }
                string mysqlPass = GetMySqlPass();
                // A SQL password from the registry locks both boxes and greys out the related
                // labels and link.
                if (mySqlPassIsFromReg())
                {
                    tbMySqlPassword2.Enabled = tbMySqlPassword.Enabled = false;
                    lbMySqlMirrorPage.Enabled = lbSqlWarn.Enabled = lbSql01.Enabled = false;
                    lbSql00_2.Enabled = lbSql01_2.Enabled = lbSql02_2.Enabled = false;
                }
                // One stored POS user password fills all six boxes, including the retype and
                // confirmation copies.
                tbPosUserPassword.Text = tbPosUserPassword2.Text = tbRetypedPassword.Text =
                    tbRetypedPassword2.Text = tbHulaPosPass3.Text = tbHulaPosPass4.Text =
                    iniFile.IniReadValue("POSUSER", "PASS");
                // Only the two main boxes get the "password" default; the retype boxes stay as
                // read.
                if (string.IsNullOrEmpty(tbPosUserPassword.Text))
                {
                    tbPosUserPassword2.Text = tbPosUserPassword.Text = "password";
                }

                // User doesn't need to see all this stuff if install worked fine before
                if (bInstallWasSuccessful)
                {
                    tbPosUserPassword.Enabled = tbPosUserPassword2.Enabled =
                        tbRetypedPassword.Enabled = tbRetypedPassword2.Enabled =
                        tbHulaPosPass3.Enabled = false;
                }

                // The ID and key are taken from install.dat only when the registry did not already
                // fill and lock those boxes.
                if (tbGaltenixId2.Enabled || tbGaltenixId.Enabled)
                {
                    tbGaltenixId2.Text = tbGaltenixId.Text = iniFile.IniReadValue("ACONN", "ALTAID");
                }
                // The password is always taken from install.dat, replacing any value set from
                // regAltaPassword above.
                tbGaltenixPassword.Text = iniFile.IniReadValue("ACONN", "ALTAPASS");
                if (tbGaltenixKey2.Enabled || tbGaltenixKey.Enabled)
                {
                    tbGaltenixKey2.Text = tbGaltenixKey.Text = iniFile.IniReadValue("ACONN", "APK");
                }
                // An editable location box means the registry gave nothing, so install.dat's LOCN
                // is used; otherwise the registry value shown in the box is used.
                if (tbLocn2.Enabled)
                {
                    mLocnStr = iniFile.IniReadValue("ACONN", "LOCN");
                }
                else mLocnStr = tbLocn2.Text;

                // origComputerName is the host name at load. ChangeComputerName and
                // cbChangeComputerName_CheckedChanged compare against it and fall back to it.
                tbT2Name.Text = tbT1Name3.Text = tbT1Name2.Text = tbT1Name.Text = origComputerName = TalroLor.ComputerInfo.GetHostName();
                tbT1Name2.Enabled = tbT1Name.Enabled = tbT2Name.Enabled = false;

                cbAdvancedTerm.Checked = cbAdvanced.Checked = cbAdvanced2.Checked = false;
                // The server branch fixes the terminal number at 1 and keeps the stored serial
                // number.
                if (IsServerInstallMode() || bIsServerInstall)
                {
                    // The uninstall page shows the stored terminal number only when a previous
                    // install was found.
                    if (result)
                    {
                        string termNo = iniFile.IniReadValue("ACONN", "TERM");
                        tbUninTermNo.Text = termNo;
                    }
                    tbTerm.Text = "1";
                    tbSerNo.Text = iniFile.IniReadValue("ACONN", "SERNO");

                    // A blank serial number is replaced by a random nine-digit number from the
                    // given range.
                    if (tbSerNo.Text.Trim().Length < 1) tbSerNo.Text = TalroLor.CUtils.GetRandomNumberInRange(100000000, 999999999).ToString();

                    // Saved checkbox choices are reused when install.dat has data. The server
                    // defaults leave the print server off, while the terminal defaults below turn
                    // it on.
                    if (iniFile.HasData())
                    {
                        cbCreateStartupShortcuts.Checked = iniFile.IniReadBool("SETUP", "CREATESHORTCUTS");
                        cbAdd2Firewall.Checked = iniFile.IniReadBool("SETUP", "ADD2FIREWALL");
                        cbPOSonDesktop.Checked = iniFile.IniReadBool("SETUP", "POS_ON_DESKTOP");
                        cbInstallPrintServer.Checked = iniFile.IniReadBool("SETUP", "INSTALL_PRINT");
                    }
                    else
                    {
                        cbCreateStartupShortcuts.Checked = true;
                        cbPOSonDesktop.Checked = true;
                        cbAdd2Firewall.Checked = true;
                        cbInstallPrintServer.Checked = false;
                    }
                }
                else
                {
                    if (iniFile.HasData())
                    {
                        tbTermNo2.Text = tbUninTermNo.Text = iniFile.IniReadValue("ACONN", "TERM");
                        // The current box text, which is the host name, is passed as the third
                        // argument of GetValueFromIni.
                        tbT1Name3.Text = GetValueFromIni("SETUP", "T1_NAME", tbT1Name3.Text);
                        cbCreateStartupShortcuts.Checked = iniFile.IniReadBool("SETUP", "CREATESHORTCUTS");
                        cbAdd2Firewall.Checked = iniFile.IniReadBool("SETUP", "ADD2FIREWALL");
                        cbPOSonDesktop.Checked = iniFile.IniReadBool("SETUP", "POS_ON_DESKTOP");
                        cbInstallPrintServer.Checked = iniFile.IniReadBool("SETUP", "INSTALL_PRINT");
                    }
                    else
                    {
                        cbCreateStartupShortcuts.Checked = true;
                        cbAdd2Firewall.Checked = true;
                        cbPOSonDesktop.Checked = true;
                        cbInstallPrintServer.Checked = true;
                    }

                    lbNoChangeInstallPath.Visible = cbManualPkgInst.Checked;
                }
                if (mAltaId.Length > 0) lbNoGaltenixId.Enabled = false;

                // The manual-package box is the inverse of UseMsiExec, and the note about the
                // install path is shown only for manual installs.
                cbManualPkgInst.Checked = !instance.UseMsiExec;
                lbNoChangeInstallPath.Visible = cbManualPkgInst.Checked;

                tbSerNo.Enabled = false;
                SetPercentDone("");
                tbSerNo.Enabled = false;

                // If this computer is not running XP then exit
                if (!OsVersionCheck()) Close();

                label11.Visible = false;
                tbSerNo.Visible = false;
                tabControl1.SetTabSizeOffsets(0, -4);

                lbPercent2.Text = lbPercent.Text = lbPBar2.Text = lbPBar.Text = "";
                lbLocn2.Visible = lbLocn.Visible = tbLocn2.Visible = tbLocn.Visible = false;
                tbT2Name.Visible = lbT2Name.Visible = false;
                tbT2Name.Enabled = false;

                SetPercentDone("");

                // Are we doing uninstall only?
                // Look at all the command line args
                bool forceInstall = false, forceUninstall = false, forceServerInstallMode = false;
                string[] args = System.Environment.GetCommandLineArgs();
                if (args.Length > 0)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        string param = args[i].ToLower();
                        if (param.Equals("-uninstall"))
                        {
                            logger.Debug("Uninstall from command line");
                            forceUninstall = true;
                        }
                        else if (param.Equals("-install"))
                        {
                            logger.Debug("Install from command line");
                            forceInstall = true;
                        }
                        else if (param.Equals("-repair"))
                        {
                            logger.Debug("Repair from command line");
                            repairMode = true;
                            // "-repair" forces result and bHasPartialInstall to true, so the
                            // failed-install branch below can offer to uninstall first.
                            result = bHasPartialInstall = true;
                            radRepair.Checked = true;
                            radUninstall.Checked = false;
                        }
                    }
                }

                gbRepairUninst.Visible = false;
                // Priority of the start page: "-uninstall" (page 6), then "-install" (page 5),
                // then DebugStartPage, then repair of an unsuccessful install, then any earlier
                // install (page 6), and otherwise the install page. For example, passing both
                // -install and -uninstall opens the uninstall page.
                if (forceUninstall)
                {
                    SelectTabPage(6);  // uninstall page
                }
                else if (forceInstall)
                {
                    SelectTabPage(5);  // install page
                    logger.Debug("Force Install");
                }
                else if (!forceServerInstallMode && instance.DebugStartPage > -1)
                {
                    SelectTabPage(instance.DebugStartPage);
                    logger.Debug("Selected Page:" + instance.DebugStartPage);
                }
                else if (forceServerInstallMode || (!bInstallWasSuccessful && result && (repairMode || radRepair.Checked)))
                {
                    bool ask_uninstall_first = false;
                    if (bHasPartialInstall)
                    {
                        DialogResult dlgResult =
                            MessageBox.Show("Previous unsuccesful install detected.\nDo you want to uninstall and try over?\n(NO takes you to the install page)",
                            "", MessageBoxButtons.YesNo);
                        if (dlgResult == DialogResult.Yes) ask_uninstall_first = true;
                    }
                    if (ask_uninstall_first)
                    {
                        lbFormTitle.Text = "Uninstall";
                        gbRepairUninst.Visible = false;
                        SelectTabPage(6);  // uninstall page
                        label1.Text = "Remove Failed Install";
                        logger.Debug("Remove Failed Install");
                    }
                    else
                    {
                        logger.Debug("Continue failed install");
                    }
                }
                else if (result)
                {
                    lbFormTitle.Text = "Uninstall";
                    gbRepairUninst.Visible = false;
                    SelectTabPage(6);  // uninstall page
                    label1.Text = "Remove Previous Install";
                    logger.Debug("Remove Previous Install");
                }
                else
                {
                    // On a fresh install the passwords start visible.
                    cbShowPasswords2.Checked = cbShowPasswords.Checked = true;
                    SelectTabPage(5);  // install page
                    logger.Debug("User selected Install Page");
                }

                StatusMsg(szCompileDtTm);
                // Clearing doingInit lets cbDHCP_CheckedChanged actually switch the adapter to
                // DHCP from now on.
                doingInit = false;
            }
        }



        /// <summary>
        /// Returns the name now in effect. That is newName when it equals origComputerName or the
        /// rename succeeds, and origComputerName when the user declines or SetWinComputerName
        /// fails. For example, origComputerName "POS1", newName "POS2" and a No answer returns
        /// "POS1". noPrompt skips the question. origComputerName is not updated, so later calls
        /// still compare against the name at load.
        /// </summary>
        private string ChangeComputerName(string newName, bool noPrompt)
        {
            if (!origComputerName.Equals(newName))
            {
                string sPrompt = "Change the computer name to\n" + newName + "?";
                if (noPrompt || TalroLor.MyMessages.GetYesNoPrompt(sPrompt))
                {
                    // Marks the rename as chosen before trying it. The box stays checked even if
                    // the rename then fails.
                    cbChangeComputerName.Checked = true;
                    if (TalroLor.ComputerInfo.SetWinComputerName(newName))
                    {
                        logger.Debug("Changed computer name from " + origComputerName + " to " + newName);
                        MessageBox.Show("Name change will take place after reboot");
                    }
                    else
                    {
                        MessageBox.Show("Name change failed");
                        logger.Debug("Name change to " + newName + " failed");
                        newName = origComputerName;
                    }
                }
                else
                {
                    newName = origComputerName;
                }
            }
            return newName;
        }
        /// <summary>
        /// Writes the resulting name into both T1 boxes, so a declined or failed rename puts the
        /// original name back.
        /// </summary>
        private void ConfirmT1NameChange()
        {
            string newName = tbT1Name.Text.Trim();
            string finalName = ChangeComputerName(newName, false);
            tbT1Name2.Text = tbT1Name.Text = finalName;
        }

        private void tbT1Name_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter confirms the name; leaving the box calls the same confirmation through
            // tbT1Name_Leave.
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                e.Handled = true;
                ConfirmT1NameChange();
            }
        }

        /// <summary>
        /// Downloads the schema list and reads it line by line, one template per line. Raw names go
        /// into templateNamesOrig; FormatSchemaNameForList output goes into templateNames and both
        /// combos. Returns true when a file was obtained, even if it held no lines. A null file
        /// sets setupFailed; exceptions are logged. Both of those cases return false.
        /// </summary>
        private bool GetTemplateNames()
        {
            bool result = false;
            try
            {
                ListLogMsg("*** Setup Templates");
                StatusMsg("Setup hula template");

                IList<string> templateArray = new List<string>();
                // Saved before Items.Clear so the same index can be reselected once the new items
                // are in place.
                int saveNo = cmbRestType2.SelectedIndex;

                string fnam = DownloadSchemaList();
                if (fnam != null)
                {
                    int ix = 0;
                    TextReader tr = new StreamReader(fnam);
                    while (true)
                    {
                        string nam = tr.ReadLine();
                        if (nam == null) break;

                        ix++;
                        templateArray.Add(nam);
                        logger.Debug("Adding to schema:" + nam);
                    }
                    tr.Close();
                    // An empty file leaves the existing items and name arrays as they were.
                    if (ix > 0)
                    {
                        cmbRestType.Items.Clear();
                        cmbRestType2.Items.Clear();
                        templateNames = new string[ix];
                        templateNamesOrig = new string[ix];

                        for (int i = 0; i < ix; i++)
                        {
                            templateNamesOrig[i] = templateArray[i];

                            string tmp = FormatSchemaNameForList(templateArray[i]);

                            templateNames[i] = tmp;
                            cmbRestType.Items.Add(tmp);
                            cmbRestType2.Items.Add(tmp);
                        }

                        // The old index is reapplied to both combos only when it fits the new
                        // list; otherwise they are left with no selection.
                        if (saveNo > -1 && saveNo < ix)
                        {
                            cmbRestType.SelectedIndex = cmbRestType2.SelectedIndex = saveNo;
                        }
                    }
                    result = true;
                }
                else
                {
                    setupFailed = true;
                }
            }
            catch (Exception e)
            {
                logger.Error("Get template names" + e.Message, e);
            }
            return result;
        }

        private void tbT1Name_Leave(object sender, EventArgs e)
        {
            ConfirmT1NameChange();
        }

        /// <summary>
        /// Manually setting an address needs DHCP off, so DHCP is unchecked first with a notice. A
        /// changed address is applied only after a Yes, with empty second and third arguments to
        /// setIP. A No puts origIpAddress back into the box. origIpAddress itself is not updated
        /// after a change.
        /// </summary>
        private void ConfirmIPAddressChange()
        {
            string newIp = tbIPAddress.Text.Trim();


            if (cbDHCP.Checked)
            {
                cbDHCP.Checked = false;
                MessageBox.Show("DHCP must be off to allow specifying the IP Address");
            }
            if (!origIpAddress.Equals(newIp))
            {
                string sPrompt = "Change the IP address to\n" + newIp + "?";
                if (TalroLor.MyMessages.GetYesNoPrompt(sPrompt))
                {
                    cbChangeIpAddress.Checked = true;
                    TalroLor.NicInfo.setIP(newIp, "", "");
                }
                else
                {
                    tbIPAddress.Text = origIpAddress;
                }
            }
        }

        private void tbIPAddress_Leave(object sender, EventArgs e)
        {
            ConfirmIPAddressChange();
        }

        private void tbIPAddress_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                e.Handled = true;
                ConfirmIPAddressChange();
            }
        }

        /// <summary>
        /// Checking DHCP puts the original address back and disables the box. The adapter is
        /// switched to DHCP only outside initialization. Unchecking just re-enables the box.
        /// </summary>
        private void cbDHCP_CheckedChanged(object sender, EventArgs e)
        {
            if (cbDHCP.Checked)
            {
                tbIPAddress.Enabled = false;
                tbIPAddress.Text = origIpAddress;
                if (!doingInit) TalroLor.NicInfo.SetDHCP("");
            }
            else
            {
                tbIPAddress.Enabled = true;
            }
        }

        /// <summary>
        /// Renaming is allowed only on a workgroup machine. Unchecking restores origComputerName
        /// and locks the box again.
        /// </summary>
        private void cbChangeComputerName_CheckedChanged(object sender, EventArgs e)
        {
            if (cbChangeComputerName.Checked)
            {
                if (!isJoinTypeWorkGroup)
                {
                    MessageBox.Show("You cannot change the computer name if you are part of a domain");
                }
                else tbT1Name.Enabled = true;   // user can change computer name
            }
            else
            {
                tbT1Name.Enabled = false;
                tbT1Name.Text = origComputerName;
            }
        }

        /// <summary>
        /// Unchecking undoes the IP edit, restoring the original DHCP state from
        /// isOrigIpAddressStatic and the address from origIpAddress.
        /// </summary>
        private void cbChangeIpAddress_CheckedChanged(object sender, EventArgs e)
        {
            if (cbChangeIpAddress.Checked)
            {
                cbDHCP.Enabled = true;
                tbIPAddress.Enabled = true;
            }
            else
            {
                cbDHCP.Checked = !isOrigIpAddressStatic;
                cbDHCP.Enabled = false;
                tbIPAddress.Enabled = false;
                tbIPAddress.Text = origIpAddress;
            }
        }

        /// <summary>
        /// Shows or masks the passwords according to cbShowPasswords. A SQL password that came from
        /// the registry is shown as '?' characters rather than clear text. '\0' turns masking off
        /// in WinForms. Unchecking masks all six boxes again with '*'.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (cbShowPasswords.Checked)
            {
                // Set up unknown passwords
                if (!mySqlPassIsFromReg())
                {
                    tbMySqlPassword2.PasswordChar = tbMySqlPassword.PasswordChar = '\0';  // MySql pass
                }
                else
                {
                    tbMySqlPassword2.PasswordChar = tbMySqlPassword.PasswordChar = '?';  // MySql pass
                }
                tbPosUserPassword2.PasswordChar = tbRetypedPassword2.PasswordChar = tbPosUserPassword.PasswordChar =
                    tbRetypedPassword.PasswordChar = '\0';
            }
            else
            {
                char c = '*';
                tbMySqlPassword2.PasswordChar = tbPosUserPassword2.PasswordChar = tbRetypedPassword2.PasswordChar =
                    tbMySqlPassword.PasswordChar = tbPosUserPassword.PasswordChar = tbRetypedPassword.PasswordChar = c;
            }
        }
        private void btnDone_Click(object sender, EventArgs e)
        {
            // Exits only when no download is running and setup is not in progress; otherwise the
            // click does nothing.
            if (!DownLoading() && !inSetup) Application.Exit();
        }

        private void cbPOSonDesktop_CheckedChanged(object sender, EventArgs e)
        {
            // The license note appears only while setup is running and cbAdvanced2 is checked.
            if (inSetup)
            {
                if (cbPOSonDesktop.Checked && cbAdvanced2.Checked)
                {
                    MessageBox.Show("NOTE:\nRunning the POS on the server terminal\ncounts toward the maximum allowed by your license");
                }
            }
        }

        private void DoOpenGaltenixSignUpPage()
        {
            // Hands the sign-up address to the shell, which opens it in the default browser.
            System.Diagnostics.Process.Start("https://cloud.example/signup");
        }

        private void lbNoGaltenixId_Click(object sender, EventArgs e)
        {
            DoOpenGaltenixSignUpPage();
        }

        private void lbMySqlMirrorPage_Click(object sender, EventArgs e)
        {

        }

        private void cbManualPkgInst_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the ServerSetup instance in step with the box, and shows the install-path note
            // only for manual package installs.
            instance.UseMsiExec = !cbManualPkgInst.Checked;
            if (instance.UseMsiExec) lbNoChangeInstallPath.Visible = false;
            else lbNoChangeInstallPath.Visible = true;
        }

        /// <summary>
        /// Get the lowerfields of the registry installer package
        /// Borrowed from: http://stackoverflow.com/questions/908850/get-installed-apps-in-c-sharp
        /// </summary>
        public static List<string> GetInstalledProgramNames()
        {
            // Collects DisplayName from each subkey of the native Uninstall key, then of the
            // Wow6432Node one. Entries without a DisplayName are skipped, and names present in
            // both keys appear twice.
            var installedPrograms = new List<string>();

            string regkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string regkeywow = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regkey))
            {
                foreach (string keyName in key.GetSubKeyNames())
                {
                    using (RegistryKey subkey = key.OpenSubKey(keyName))
                    {
                        if (subkey.GetValue("DisplayName") != null)
                        {
                            string s = subkey.GetValue("DisplayName").ToString();
                            if (s != null) installedPrograms.Add(s);
                        }
                    }
                }
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regkeywow))
            {
                // The Wow6432Node key is skipped when it is absent.
                if (key != null)
                {
                    foreach (string keyName in key.GetSubKeyNames())
                    {
                        using (RegistryKey subkey = key.OpenSubKey(keyName))
                        {
                            if (subkey.GetValue("DisplayName") != null)
                            {
                                string s = subkey.GetValue("DisplayName").ToString();
                                if (s != null) installedPrograms.Add(s);
                            }
                        }
                    }
                }
            }
            return installedPrograms;
        }

        static bool IsInstalledApp(string appname)
        {
            // Outside Windows 7 (isWin7 false) this always reports not installed, without looking
            // at installedApps.
            if (!isWin7) return false;

            bool foundIt = false;
            int ix;
            int imax = installedApps.Count;
            // Compares whole names, ignoring case. The first match shows a warning, logs the
            // index, and stops the search.
            for (ix = 0; ix < imax; ix++)
            {
                string s = installedApps[ix];
                if (s.Equals(appname, StringComparison.OrdinalIgnoreCase))
                {
                    foundIt = true;
                    MessageBox.Show(appname + "\nis already installed.\nIf this is from a corrupted install\nyou may need to uninstall and start over", "WARNING");
                    logger.Debug(ix + ":" + appname + ":" + s);
                    break;
                }
            }
            return foundIt;
        }

        private void label1_Click(object sender, EventArgs e)
        {
        }




        private void btnNext1_Click(object sender, EventArgs e)
        {
            // Moves from the first page to tab page 2.
            SelectTabPage(2);
        }
        /// <summary>
        /// Finds the PostgreSQL executable path on first use. A path of 5 characters or fewer
        /// counts as not found and is stored as "", so later calls return false without searching
        /// again. Otherwise it runs szShowDatabases as szRootUser, and success means the output
        /// contains "databases".
        /// </summary>
        private bool testPGSqlRootPass(string pass)
        {
            bool result = false;
            if (mysqlExePath == null) mysqlExePath = TalroLor.MyIO.GetPostgresExePath('\0');
            if (mysqlExePath != null && (mysqlExePath.Length > 5))
            {
                string test = RunPGSqlCmd(mysqlExePath, szRootUser, pass, szShowDatabases, null);

                if (test.LastIndexOf("databases") > -1) result = true;
            }
            else mysqlExePath = "";
            return result;
        }
        /// <summary>
        /// Uses only the path already found and never searches for it. It connects as szPOSDBUser
        /// to the "postgres" database, and success means the output of "show server_version"
        /// contains "server_version".
        /// </summary>
        private bool testPGSqlPosDbPass(string pass)
        {
            bool result = false;

            if (mysqlExePath != null && (mysqlExePath.Length > 5))
            {
                string test = RunPGSqlCmd(mysqlExePath, szPOSDBUser, pass, "show server_version", "postgres");

                if (test.LastIndexOf("server_version") > -1) result = true;
            }
            return result;
        }
        /// <summary>
        /// Reports the error text that MyProcesses kept from the last command run. str is always
        /// assigned, as "" when there is no error.
        /// </summary>
        public static bool IsPGSqlCmdErr(out string str)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(TalroLor.MyProcesses.RunCmdError))
            {
                result = true;
                str = TalroLor.MyProcesses.RunCmdError;
            }
            else str = "";
            return result;
        }


    }
}
