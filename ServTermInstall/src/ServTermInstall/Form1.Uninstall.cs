/*
 * Removes the installed suite and installs its supporting database server and the tvhost.zip
 * package, each as a long chain of guarded steps that report through status messages, the logger
 * and message boxes. DoUninstall compares the current Windows logon with the stored install user
 * and asks for confirmation unless repairMode is set. It then calls DoAPIUninstall to get the
 * terminal number, stops running programs, uninstalls packages and deletes firewall rules, shares
 * and folders. Depending on the terminal number and the logon, it also removes the database and
 * the Windows user. DoInstallPostGres either reuses an existing server whose root password checks
 * out or unpacks, registers and starts a new one, then polls CheckPGSqlRootPass until it answers.
 */
using System;
#region CSharp
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Management.Instrumentation;

#endregion

using TalroLor;

namespace ServTermInstall
{
    public partial class Form1
    {
        /// <summary>
        /// Runs top to bottom with no rollback. Each removal step runs even when an earlier one
        /// failed. Only the user check and the confirmation can return before anything is removed.
        /// Any exception jumps to the catch and skips the remaining steps, and the finally block
        /// copies the log on every exit path, including the early returns.
        /// </summary>
        private void DoUninstall(bool exesOnly)
        {
            string s, s1, ua;
            // term gets its value from DoAPIUninstall further down and holds 0 until that call.
            // foundHulaServer is only set while programs are being stopped, and it later helps
            // decide whether the database is removed.
            int term = 0;
            bool foundHulaServer = false;

            try
            {
                string logon = UserInfo.GetLogonName();
                // The stored InstallUser value is compared with the current logon by account name
                // alone, ignoring any domain or machine prefix.
                string orgLogon = IxraNor.RegAccess.Get("InstallUser");

                if (isTestDllMode)
                {
                    MessageBox.Show("Running uninstall in test mode");
                    logger.Debug("Uninstall test mode");
                }

                bool sameuser = false;

                // Example: a stored "SHOP\Admin" and a current "admin" both reduce to "admin", so
                // sameuser becomes true and the log line ends in SAME.
                if (!String.IsNullOrEmpty(orgLogon))
                {
                    int ix = orgLogon.LastIndexOf('\\');
                    int ix2 = logon.LastIndexOf('\\');

                    // A prefix is split off only at a backslash after the first character, because
                    // ix must be greater than 0; a name without one is just lowercased.
                    string shortorglogon = ix > 0 ? orgLogon.Substring(ix + 1).ToLower() : orgLogon.ToLower();
                    string shortlogon = ix2 > 0 ? logon.Substring(ix2 + 1).ToLower() : logon.ToLower();

                    if (String.Compare(shortorglogon, shortlogon) == 0)
                        sameuser = true;

                    logger.Debug("DoUninstall:" + orgLogon + ":" + logon + ":" + (sameuser ? "SAME" : "DIFF"));
                }
                else
                    sameuser = true;      // no original user means no choice

                if (sameuser)
                {
                    // ok to continue
                }
                else
                {
                    if (logon.ToLower().IndexOf("hulapos") > 0 && term > 1 && !foundHulaServer)    
                    {
                        if (String.IsNullOrEmpty(orgLogon)) orgLogon = "the original user";

                        // The message tells the user to log on as the stored user and offers to
                        // clean up and restart instead. In test mode the answer is ignored and the
                        // method returns with nothing removed.
                        DialogResult result = MessageBox.Show("Please log on using " + orgLogon + ",\nthen do the uninstall again.\nYou are logged on as " + logon + ".\nContinue uninstall and restart computer?", "", MessageBoxButtons.YesNo);

                        if(isTestDllMode)
                        {
                            MessageBox.Show("Test mode only");
                            return;
                        }

                        // On Yes, the icon and screen data folders are deleted, the uninstall flag
                        // is saved, auto logon is removed, the log is copied and a restart is
                        // requested before the application exits. On No the method returns with
                        // nothing changed.
                        if (result ==  DialogResult.Yes)
                        {
                            StatusMsg("Removing icon folder");
                            DelRd(Path.Combine(Hula.Paths.DataRootDir, @"icons"));
                            WaitLoop(10);

                            StatusMsg("Removing screen folder");
                            DelRd(Path.Combine(Hula.Paths.DataRootDir, @"screen"));
                            WaitLoop(10);

                            StatusMsg("Saving uninstall info");
                            // The INI file is read first and then written back to the same path
                            // with the UNINSTALL section's XYZ flag set to true.
                            string fpath = Path.Combine(Hula.Paths.AppRootDir, @"install\uninstall.dat");
                            xHexdIni idat = new xHexdIni();
                            idat.ReadIni(fpath, true);
                            idat.IniWriteBool("UNINSTALL", "XYZ", true);
                            idat.WriteIni(fpath, true);

                            WaitLoop(10);

                            string msg = "Removing auto logon... please wait";
                            StatusMsg(msg);
                            logger.Debug(msg);

                            DoRemoveAutoLogon();

                            WaitLoop(100);

                            logger.Debug("Copying log");
                            CopyTheLog(3);

                            WaitLoop(2000);     // wait to copy log

                            StatusMsg("Restarting");
                            WaitLoop(10);

                            // Runs the Windows shutdown command with /r, which restarts the
                            // machine; Application.Exit follows only after a further 2000 ms wait.
                            Process p = Process.Start("ShutDown", "/r");
                            WaitLoop(2000);

                            Application.Exit();
                        }
                        return;
                    }
                    else if (!String.IsNullOrEmpty(orgLogon) && logon.ToLower().IndexOf(orgLogon.ToLower()) < 0)
                    {
                        MessageBox.Show("Please log on as " + orgLogon + "\nto do the uninstall");
                        return;
                    }
                }

                // In repair mode the uninstall starts without asking.
                if (repairMode)
                {
                    // no confirmation
                }
                else
                {
                    // exesOnly changes only this prompt text and, at the end, triggers the
                    // registry key cleanup. Every removal step below runs the same whether it is
                    // set or not.
                    DialogResult result = MessageBox.Show("Uninstall HulaPOS " + (exesOnly ? "exes" : "") + "\nAre you sure?", "", MessageBoxButtons.YesNo);

                    if (result != DialogResult.Yes)
                    {
                        MessageBox.Show("Uninstall cancelled");
                        return;
                    }
                }

                MyMessages.LogMsg("\r\n*\r\n***** Uninstalling HulaPOS *****\r\n*\r\n*");

                if (repairMode)
                    MyMessages.LogMsg(".... for repair...."); 

                // testDllStatus records whether the API uninstall succeeded. Outside test mode a
                // failure is only logged, and the local removal continues.
                testDllStatus = true;

                if (!DoAPIUninstall(out term))
                {
                    testDllStatus = false;
                    logger.Debug("Error uninstalling the API");
                }

                // Test mode stops here after reporting the API result, hiding the continue button
                // and relabelling cancel to Done; the finally block still copies the log.
                if(isTestDllMode)
                {
                    MessageBox.Show("Test mode - Uninstall to API is " + (testDllStatus ? "SUCCESSFUL" : "FAILED") + "\nbypassing rest of uninstall");

                    btnContinueRU.Enabled = false;
                    btnContinueRU.Visible = false;

                    btnCancelRU.Text = "Done";

                    return;
                }

                LogStatusMsg("Unloading connector");

                // Each stop request below goes through the connector executable with a different
                // popquit argument, and a program is asked to stop only if its executable is
                // present. If the connector itself is missing, the whole block is skipped, which
                // leaves foundHulaServer false even when the server executable exists.
                s = instance.AppRootDirSlash + "connector\\client32.exe";
                FileInfo fx = new FileInfo(s);              // do not require this to work

                if (fx.Exists)
                {
                    s1 = "jbill -popquit";      // could wait for exit but that adds issues with admin passes
                    QuickRun(s, s1);
                    WaitLoop(500);

                    LogStatusMsg("Unloading CCA");
                    ua = Path.Combine(appRootDir, @"CCAServer\CCAServer.exe");
                    if (CUtils.fileExist(ua))
                    {
                        s1 = "popquit cca";
                        QuickRun(s, s1);
                        WaitLoop(500);
                    }

                    LogStatusMsg("Unloading PrintServer");
                    ua = Path.Combine(appRootDir, @"PrintServer\PrintServer.exe");
                    if (CUtils.fileExist(ua))
                    {
                        s1 = "popquit print";
                        QuickRun(s, s1);
                        WaitLoop(500);
                    }

                    LogStatusMsg("Unloading Hula Server");
                    ua = Path.Combine(appRootDir, @"HulaPOSServer\HulaPOSServer.exe");
                    if (CUtils.fileExist(ua))
                    {
                        // A found server executable later makes the database removal run and the
                        // auto-logon removal skip, whatever the terminal number.
                        foundHulaServer = true;
                        WaitLoop(500);
                        s1 = "popquit hula";
                        QuickRun(s, s1);
                        WaitLoop(1200);
                    }

                    LogStatusMsg("Unloading desktop");
                    ua = Path.Combine(appRootDir, @"Desktop\desktop.exe");
                    if (CUtils.fileExist(ua))
                    {
                        s1 = "popquit desk";
                        QuickRun(s, s1);
                        WaitLoop(1200);
                    }
                }

                // errors counts the packages whose QuickUninstall returned false. The count only
                // decides whether one summary message appears, and removal continues regardless.
                int errors = 0;
                string sp = instance.AppRootDirSlash;
                bool res;

                LogStatusMsg("Uninstalling desktop");
                // Each QuickUninstall call gets a setup MSI path, a product name and the full path
                // of the installed executable under AppRootDirSlash.
                res = QuickUninstall(@"desktop\DesktopSetup.msi", "Hula Desktop", sp + @"Desktop\desktop.exe");        // needs to uninstall by product name, not file name
                if (!res) errors++;

                LogStatusMsg("Uninstalling printserver");
                res = QuickUninstall(@"printserver\PrintServerSetup.msi", "HulaPOS Print Server", sp + @"printServer\PrintServer.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling admin");
                res = QuickUninstall(@"HulaPOSAdmin\HulaPOSAdminSetup.msi", "HulaPOS Admin", sp + @"HulaPOSAdmin\HulaPOSAdmin.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling POS");
                res = QuickUninstall(@"HulaPOSGui\PosSetup.msi", "HulaPOS PointOfSale", sp + @"HulaPOSGui\WPOS.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling reports");
                res = QuickUninstall(@"HulaPOSReports\HulaPOSReportsSetup.msi", "HulaPOS Reports", sp + @"HulaPOSReports\HulaPOSReports.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling server");
                res = QuickUninstall(@"HulaPOSServer\HulaPOSServerSetup.msi", "HulaPOS Server", sp + @"HulaPOSServer\HulaPOSServer.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling cca");
                res = QuickUninstall(@"CCAServer\CCASetup.msi", "HulaPOS CCA Server", sp + @"CCAServer\CCAServer.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling gift");
                // The gift package's MSI path uses GiftServer, while its executable path uses
                // GServer, matching the GServer firewall entry below.
                res = QuickUninstall(@"GiftServer\GServerSetup.msi", "HulaPOS Gift Server", sp + @"GServer\GServer.exe");
                if (!res) errors++;

                LogStatusMsg("Uninstalling connector");
                res = QuickUninstall(@"connector\BralaVelSetup.msi", "HulaPOS Connector", sp + @"connector\BralaVel.exe");
                if (!res) errors++;

                if (errors > 0)
                {
                    MessageBox.Show("Some exes did not uninstall properly.\nPlease go to control panel and remove them");
                }

                StatusMsg("Removing firewall rules");
                logger.Debug("Removing firewall rules");

                s = "netsh";

                // On XP, firewall entries are deleted by executable path, so each path has to
                // match where the program was installed. Other systems delete the advfirewall
                // rules by name instead.
                if (isWinXP)
                {
                    // XP firewall rules
                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"Connector\BralaVel.exe";
                    QuickRun(s, s1);

                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"HulaPOSServer\HulaPOSServer.exe";
                    QuickRun(s, s1);

                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"PrintServer\PrintServer.exe";
                    QuickRun(s, s1);

                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"CCAServer\CCAServer.exe";
                    QuickRun(s, s1);

                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"Desktop\Desktop.exe";
                    QuickRun(s, s1);

                    s1 = "firewall delete allowedprogram " + instance.AppRootDirSlash + @"GServer\GServer.exe";
                    QuickRun(s, s1);
                }
                else
                {
                    s1 = "advfirewall firewall delete rule name=HulaConnector";
                    QuickRun(s, s1);
                    s1 = "advfirewall firewall delete rule name=HulaServer";
                    QuickRun(s, s1);
                    s1 = "advfirewall firewall delete rule name=HulaPrint";
                    QuickRun(s, s1);
                    s1 = "advfirewall firewall delete rule name=HulaCCA";
                    QuickRun(s, s1);
                    s1 = "advfirewall firewall delete rule name=HulaDesk";
                    QuickRun(s, s1);
                    s1 = "advfirewall firewall delete rule name=HulaGift";
                    QuickRun(s, s1);
                }
                // Both shares are deleted with net share /d; the trailing $ is part of each share
                // name, marking a hidden share.
                s = "net";
                StatusMsg("Removing shares");
                logger.Debug("Removing shares");
                s1 = "share HulaPOS$ /d";
                QuickRun(s, s1);
                s1 = "share HulaData$ /d";
                QuickRun(s, s1);

                logger.Debug("Removing hula links");
                RemoveHulaLinks();

                LogStatusMsg("Removing HulaPOS directory");
                // The program and data roots are deleted only after the packages, firewall rules
                // and shares are gone.
                DelRd(instance.AppRootDirSlash);

                LogStatusMsg("Removing HulaData directory");
                DelRd(instance.DataRootDirSlash);

                // Example: term 1 removes the database and keeps auto logon, while term 2 without
                // a found server executable removes auto logon and keeps the database. Term 0 with
                // no server executable does neither, and a found server executable always removes
                // the database.
                if (term == 1 || foundHulaServer)
                {
                    LogStatusMsg("Removing hula database: T" + term);
                    RemoveHulaSqlDb();
                }

                if (term > 1 && !foundHulaServer)
                {
                    StatusMsg("Removing auto-logon");
                    logger.Debug("Removing auto logon");
                    DoRemoveAutoLogon();
                }

                StatusMsg("Removing postgres");
                logger.Debug("Removing postgres");
                // The database server removal runs for every terminal number, unlike the database
                // removal above.
                DoRemovePostgresSql();

                StatusMsg("Removing user");
                // The logon is read again here, before choosing how to remove the Windows user.
                logon = UserInfo.GetLogonName();

                // The match must start after the first character. A logon string such as
                // "PC\hulapos" (match at index 3) asks for an administrator, while one of exactly
                // "hulapos" (match at index 0) goes to RemoveUser.
                if (logon.ToLower().IndexOf("hulapos") > 0)
                {
                    logger.Debug("Request an administrator to remove hulapos user");
                    MessageBox.Show("Please remove the HulaPOS windows user from the control panel\nusing your administrator account");
                }
                else
                {
                    logger.Debug("Remove hulapos user");
                    UserInfo.RemoveUser("HulaPOS");
                }

                LogStatusMsg("Uninstall Hula done");
                StatusMsg("*** Thank you for using HulaPOS! ***");

                MessageBox.Show("*** Thank you for using HulaPOS! ***");

                // After a repair or exes-only uninstall, the stored AltId, ApiKey, LocnId and
                // LocNam values are deleted, each only if present and only when Altadll reports no
                // software tags. A failure here is logged, and the rest of the method still
                // finishes.
                if (repairMode || exesOnly)
                {
                    logger.Debug("REPAIR MODE: Previous install was unsuccessful, cleaning up keys");

                    try
                    {
                        Altadll dll = new Altadll();

                        dll.ReadRegData();

                        if (!dll.hasSoftwareTags())
                        {
                            if (IxraNor.RegAccess.Check("AltId"))
                            {
                                logger.Debug("Removed altaid");
                                IxraNor.RegAccess.DeleteKey("AltId");
                            }

                            if (IxraNor.RegAccess.Check("ApiKey"))
                            {
                                logger.Debug("Removed apikey");
                                IxraNor.RegAccess.DeleteKey("ApiKey");
                            }

                            if (IxraNor.RegAccess.Check("LocnId"))
                            {
                                logger.Debug("Removed locn id");
                                IxraNor.RegAccess.DeleteKey("LocnId");
                            }

                            if (IxraNor.RegAccess.Check("LocNam"))
                            {
                                logger.Debug("Removed locn name");
                                IxraNor.RegAccess.DeleteKey("LocNam");
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        logger.Debug("Repair cleanup exception:" + ex1.Message);
                    }
                }

                // The continue button is hidden and cancel relabelled to Done only when every step
                // finished without an exception.
                btnContinueRU.Enabled = false;
                btnContinueRU.Visible = false;

                btnCancelRU.Text = "Done";
            }
            catch (Exception ex)
            {
                // An exception skips all later steps, leaves the buttons unchanged and shows one
                // general message; the details go only to the log.
                logger.Error("Crashed in uninstall:", ex);

                MessageBox.Show("Error uninstalling HulaPos");
            }
            finally
            {
                // Runs on every exit, so the log is also copied after a cancel, a test-mode return
                // or a crash.
                CopyTheLog(3);
            }
        }

        /// <summary>
        /// Returns true only when Altadll.DoUninstall returns 0. The terminal number comes back
        /// through term, taken from the TERM value of the ACONN section in install.dat or, failing
        /// that, from the tbUninTermNo text box. An exception is logged and gives false, and term
        /// keeps whatever was parsed before it.
        /// </summary>
        public bool DoAPIUninstall(out int term)
        {
            bool ret = false;
            term = 0;

            try
            {
                // install.dat is read only when iniFile is not yet loaded and the file exists
                // under the install folder of appRootDir.
                if (!iniFile.isLoaded())
                {
                    string s1 = Path.Combine(appRootDir, "install/");
                    string s = Path.Combine(s1, "install.dat");

                    if (DoesFileExist(s))
                    {
                        iniFile.ReadIni(s, true);
                    }
                }

                string s2 = iniFile.IniReadValue("ACONN", "TERM");

                // Int32.TryParse sets term to 0 on failure. A missing or non-numeric TERM
                // therefore falls back to the text box, and if that also fails, term ends as 0.
                // Example: TERM "3" gives 3 without reading the box.
                if(!Int32.TryParse(s2, out term))
                {
                    term = 0;
                    Int32.TryParse(tbUninTermNo.Text, out term);
                }

                Altadll dll = new Altadll();

                string error;

                // Only a zero return from DoUninstall counts as success.
                if (dll.DoUninstall(out error) == 0)
                    ret = true;
            }
            catch (Exception ex)
            {
                logger.Error("Crash DoAPIUninstall" + ex.Message, ex);
            }

            return ret;
        }

        #region Uninstall Functions

        /// <summary>
        /// Tests a root password by running the show-databases command through psql as szRootUser
        /// with that password. The password counts as valid when the output contains "database"
        /// after its first character.
        /// </summary>
        private bool CheckPGSqlRootPass(string testpass)
        {
            bool ret = false;

            string psqlExe = MyIO.GetPostgresExePath('\0');

            string ress = RunPGSqlCmd(psqlExe, szRootUser, testpass, szShowDatabases, null);

            if (ress.IndexOf("database") > 0)           // look for Database string. Invalid pass string will come back as English
                ret = true;

            return ret;
        }

        /// <summary>
        /// Example: PGSetupMsg("Creating db user", 40) shows "DB Setup:40% Creating db user", and a
        /// WaitLoop(1) call follows every message.
        /// </summary>
        private void PGSetupMsg(string msg, int lpercent)
        {
            this.StatusMsg(String.Format("DB Setup:{0}% {1}", lpercent, msg));
            WaitLoop(1);
        }

        /// <summary>
        /// Makes sure a working database server exists under postgresInstallPath and returns true
        /// only when a final connection test with the chosen root password succeeds. An existing
        /// psql.exe is tried first with the generated password, then with defPostgresRootPass. If
        /// either works, the install steps are skipped; if neither does, the folder is deleted and
        /// a new install runs. Each step runs only while error is false, so the first failure shows
        /// a message and skips everything after it.
        /// </summary>
        private bool DoInstallPostGres(string defPostgresRootPass, int progressLow, int progressHigh)
        {
            bool ret = false;
            bool error = false;

            int freeTermNum = 0;
            string s;
            string s2, s3;

            try
            {
                #region Check pass

                string sql_exe = Path.Combine(postgresInstallPath, @"bin\psql.exe");
                string datadir = Path.Combine(postgresInstallPath, "data");
                string rootpass = null;
                int pgexist = 0;

                // productName is used only as an argument to the shortcut script.
                string productName = "PostgreSQL 9.1 (x86)";
                FileInfo fe;

                fe = new FileInfo(sql_exe);

                // pgexist ends as 0 when no usable server was found, 1 when the default password
                // works and 2 when the generated password works. Only 0 leads into the install
                // block.
                if (fe.Exists)
                {
                    PGSetupMsg("Checking for PostGres", 10);

                    logger.Debug(" -- postgres exe already exists");
                    logger.Debug(" -- checking against hula postgres password");

                    string check = BralaVel.GaltenixRegKey.GenerateSqlPass();

                    if (!testPGSqlRootPass(check))
                    {
                        logger.Debug(" -- checking against default postgres password");

                        if (!testPGSqlRootPass(defPostgresRootPass))
                        {
                            // Neither password works, so the existing folder is deleted and
                            // pgexist stays 0, forcing a full install into the same path.
                            DelRd(postgresInstallPath);
                        }
                        else
                        {
                            pgexist = 1;
                            rootpass = defPostgresRootPass;
                            freeTermNum = MAX_FREE_TERMNUM;     // skip database creation & connector config
                            logger.Debug(" -- default postgres password is ok");
                        }
                    }
                    else
                    {
                        pgexist = 2;
                        logger.Debug(" -- hula postgres password is ok");
                        freeTermNum = MAX_FREE_TERMNUM;     // skip database creation & connector config
                        rootpass = check;
                    }
                }

                #endregion

                SetProgress(progressLow);
                // pstep is a tenth of the range, by integer division, and a full install adds it
                // ten times: twice for the downloads and once per later step. Example: progressLow
                // 0 and progressHigh 95 give pstep 9, so cstep reaches 90, and the final
                // SetProgress(progressHigh) moves the bar to 95. When an existing server is
                // reused, only the cleanup and connection steps add pstep.
                int pstep = (progressHigh - progressLow) / 10;
                int cstep = progressLow;

                // freeTermNum is set to MAX_FREE_TERMNUM only in the branches that also set
                // pgexist to a non-zero value.
                if ((freeTermNum < MAX_FREE_TERMNUM) && pgexist == 0)
                {
                    #region Postgres install

                    string repo = ServerSetup.getInstance().RepoRootPostGres;
                    string postGresDir = Path.Combine(postgresInstallPath, "temp");

                    logger.Debug("From " + repo);

                    // rootpass is still null here on a new install, so the default password
                    // becomes the root password for every step below.
                    if (String.IsNullOrEmpty(rootpass))
                    {
                        rootpass = defPostgresRootPass;
                    }

                    if (!Directory.Exists(postGresDir)) Directory.CreateDirectory(postGresDir);

                    // The archives are handled in this order, each downloaded into the temp folder
                    // and extracted into postgresInstallPath before the next download.
                    string[] files = { "pgsqlInstaller.zip", "postgres9_1.zip" };

                    // dperc drives the shown percentage: the first file shows 20 while downloading
                    // and 30 while extracting, and the second shows 30 and 40.
                    int dperc = 20;

                    if (freeTermNum < 5)
                    {
                        foreach (string fname in files)
                        {
                            s2 = CUtils.UriCombine(repo, fname);
                            s3 = Path.Combine(postGresDir, fname);

                            PGSetupMsg("Downloading files", dperc);

                            dperc += 10;

                            WaitLoop(1);
                            cstep += pstep;
                            SetProgress(cstep);

                            if (freeTermNum > 0 && MyIO.DoesFileExist(s3))
                            {
                                logger.Debug(fname + " already exists");
                            }
                            else if (DownloadFileAsynch(s2, s3, "Database") != 0)
                            {
                                error = true;

                                FileInfo f2 = new FileInfo(s3);

                                if (f2.Exists) f2.Delete();
                            }
                            else
                            {
                                WaitLoop(1);
                                if (!MyIO.DoesFileExist(s3))
                                {
                                    error = true;
                                }
                            }

                            // The break leaves error set, so every later step and the cleanup are
                            // skipped, and ret stays false.
                            if (error)
                            {
                                string msg = "Error downloading: " + fname;
                                logger.Debug(msg);
                                MessageBox.Show(msg);

                                error = true;
                                break;
                            }

                            WaitLoop(1);
                            PGSetupMsg("Extracting (1.5 mins)", dperc);

                            if (freeTermNum > 0 && MyIO.DoesFileExist(Path.Combine(postgresInstallPath, @"lib\postgres.lib")))
                            {
                                logger.Debug(s3 + " already extracted");
                            }
                            else if (!DoExtract(s3, postgresInstallPath, "", "", true))
                            {
                                string msg = "Failed to extract:" + s3 + " " + postgresInstallPath;
                                logger.Debug(msg);

                                MessageBox.Show("Could not extract:" + s3);

                                error = true;
                                break;
                            }
                        }

                        // freeTermNum becomes 5 only after both archives were downloaded and
                        // extracted.
                        if (!error) freeTermNum = 5;
                    }

                    #region Install runtime

                    if (!error)
                    {
                        PGSetupMsg("Installing C++ runtime", 35);

                        cstep += pstep;
                        SetProgress(cstep);

                        WaitLoop(1);

                        bool foundDD = false;

                        // The C++ runtime install is skipped when MyIO.DoesFileExist reports both
                        // log-file patterns present in the TEMP folder. When TEMP is unset or
                        // missing, or either pattern is absent, the install runs.
                        string tmpPath = Environment.GetEnvironmentVariable("TEMP");

                        if (!String.IsNullOrEmpty(tmpPath) && Directory.Exists(tmpPath))
                        {
                            if (MyIO.DoesFileExist(Path.Combine(tmpPath, @"dd_vcredistUI*.txt")) &&
                                MyIO.DoesFileExist(Path.Combine(tmpPath, @"dd_vcredistMSI*.txt")))
                            {
                                foundDD = true;

                                logger.Debug("Found log files for VC Redist runtime, skipping vcx86 runtime install");
                            }
                        }

                        if (!foundDD)
                        {
                            s = "cscript";

                            s2 = Path.Combine(postgresInstallPath, @"installer\installruntimes.vbs");
                            s3 = Path.Combine(postgresInstallPath, @"installer\vcredist_x86.exe");

                            string cmdline = "//NoLogo \"" + s2 + "\" \"" + s3 + "\"";

                            // RunCmd is given 90000 here, the same argument that the cluster step
                            // sets to 240000 for its four-minute wait. Its text is logged, and
                            // success is read afterwards from the static RunCmdExitCode, where 0
                            // means success.
                            string st = TalroLor.MyProcesses.RunCmd(s, cmdline, true, 90000, false, true, 0);
                            logger.Debug("ResStr:" + st);

                            if (TalroLor.MyProcesses.RunCmdExitCode != 0)
                            {
                                string msg = "Cannot install VC++ 86 runtime";
                                MessageBox.Show(msg);
                                error = true;
                            }
                            else
                                ListLogMsg("Installed VC++ 86 runtime");
                        }
                        else
                        {
                            logger.Debug("Skipped VC++ runtime");
                        }
                    }

                    #endregion

                    if (!error)
                    {
                        WaitLoop(1);

                        cstep += pstep;
                        SetProgress(cstep);

                        // The service account is created only when the Windows user named
                        // szRootUser is missing, and that needs a non-empty root password.
                        if(!UserInfo.userExists(szRootUser))
                        {
                            if (String.IsNullOrEmpty(rootpass))
                            {
                                error = true;
                                logger.Debug("Postgres Password cannot be null");
                            }
                            else
                            {
                                PGSetupMsg("Creating db user", 40);      

                                WaitLoop(1);

                                s = Path.Combine(postgresInstallPath, @"installer\server\createuser.exe");
                                string s4 = Path.Combine(postgresInstallPath, @"installer\server\validateuser.exe");

                                // createuser.exe and validateuser.exe both get the same arguments:
                                // a dot, szRootUser and the root password.
                                s3 = ". " + szRootUser + " " + rootpass;

                                string ress = TalroLor.MyProcesses.RunCmd(s, s3, true, 60000, false, true, 0);
                                logger.Debug("ResStr:" + ress);

                                // Creation is judged by whether the user now exists, not by the
                                // exit code. Validation then checks the exit code of
                                // validateuser.exe.
                                if(!UserInfo.userExists(szRootUser))
                                {
                                    string msg = "Cannot create postgres user";
                                    MessageBox.Show(msg);
                                    error = true;
                                }
                                else
                                {
                                    ListLogMsg("Created: postgres user");

                                    PGSetupMsg("Verifying...", 45);              

                                    WaitLoop(1);

                                    ress = TalroLor.MyProcesses.RunCmd(s4, s3, true, 60000, false, true, 0);
                                    logger.Debug("ResStr:" + ress);

                                    if (TalroLor.MyProcesses.RunCmdExitCode != 0)
                                    {
                                        string msg = "Cannot validate postgres user";
                                        MessageBox.Show(msg);
                                        error = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            logger.Debug("Postgres windows user already exists");
                        }
                    }

                    if (!error)
                    {
                        cstep += pstep;
                        SetProgress(cstep);

                        PGSetupMsg("Making data space (2.5 mins)", 50);      

                        TalroLor.MyProcesses.noRedirect = true;            // so that the output goes to the consol so we can view the possible errors

                        s = "cscript";

                        s2 = Path.Combine(postgresInstallPath, @"installer\server\initcluster.vbs");

                        // The cluster script gets szRootUser twice, then the root password, the
                        // install and data folders, port 5432 and "DEFAULT"; the same port is
                        // passed to the shortcut script below.
                        s3 = "//NoLogo \"" + s2 + "\" \"" + szRootUser + "\" \"" + szRootUser + "\" \"" + rootpass 
                            + "\" \"" + postgresInstallPath + "\" \"" + datadir + "\" 5432 \"DEFAULT\"";

                        string ress = TalroLor.MyProcesses.RunCmd(s, s3, true, 240000, false, true, 0);   // 4 min waiting time	
                        TalroLor.MyProcesses.noRedirect = false;

                        logger.Debug("ResStr:" + ress);

                        if (TalroLor.MyProcesses.RunCmdExitCode != 0)
                        {
                            string msg = "Cannot initialize cluster";
                            MessageBox.Show(msg);
                            error = true;
                        }
                        else
                            ListLogMsg("Installed cluster");
                    }

                    if (!error)
                    {
                        cstep += pstep;
                        SetProgress(cstep);

                        PGSetupMsg("Configuring startup", 75);      

                        s = "cscript";

                        s2 = Path.Combine(postgresInstallPath, @"installer\server\startupcfg.vbs");

                        // On success the root password is stored in mMySqlPassword, and it is
                        // stored again after the connection test.
                        s3 = "//NoLogo \"" + s2 + "\" 9.1 \"" + szRootUser + "\" \"" + rootpass 
                            + "\" \"" + postgresInstallPath + "\" \"" + datadir + "\" \"" + psqlServiceName + "\"";

                        string ress = TalroLor.MyProcesses.RunCmd(s, s3, true, 60000, false, true, 0);
                        logger.Debug("ResStr:" + ress);

                        if (TalroLor.MyProcesses.RunCmdExitCode !=0)
                        {
                            string msg = "Cannot configure postgres startup";
                            MessageBox.Show(msg);
                            error = true;
                        }
                        else
                        {
                            ListLogMsg("Configured postgres startup");

                            mMySqlPassword = rootpass;
                        }
                    }
                    
                    if (!error)
                    {
                        cstep += pstep;
                        SetProgress(cstep);

                        PGSetupMsg("Creating shortcuts", 85);      

                        s = "cscript";

                        s2 = Path.Combine(postgresInstallPath, @"installer\server\createshortcuts.vbs");

                        s3 = "//NoLogo \"" + s2 + "\" 9.1 \"" + szRootUser + "\" 5432 \"" + productName + "\" \"" + postgresInstallPath + "\" \"" + datadir + "\" \"" + psqlServiceName + "\"";

                        string ress = TalroLor.MyProcesses.RunCmd(s, s3, true, 60000, false, true, 0);
                        logger.Debug("ResStr:" + ress);

                        if (TalroLor.MyProcesses.RunCmdExitCode != 0)
                        {
                            string msg = "Cannot create postgres shortcuts";
                            MessageBox.Show(msg);
                            error = true;
                        }
                        else
                            ListLogMsg("Created postgres shortcuts");
                    }
                    
                    if (!error)
                    {
                        cstep += pstep;
                        SetProgress(cstep);

                        PGSetupMsg("Starting service", 90);      

                        s = "cscript";

                        s2 = Path.Combine(postgresInstallPath, @"installer\server\startserver.vbs");

                        // Starting the service named psqlServiceName is the last install step, and
                        // the connection test below relies on the server running.
                        s3 = "//NoLogo \"" + s2 + "\" \"" + psqlServiceName + "\"";

                        string ress = TalroLor.MyProcesses.RunCmd(s, s3, true, 60000, false, true, 0);
                        logger.Debug("ResStr:" + ress);

                        if (TalroLor.MyProcesses.RunCmdExitCode != 0)
                        {
                            string msg = "Cannot start postgres server";
                            MessageBox.Show(msg);
                            error = true;
                        }
                        else
                            ListLogMsg("Started postgres server");
                    }

                    #endregion
                }

                // Cleanup also runs when an existing server was reused, deleting any installer and
                // temp folders under postgresInstallPath.
                if (!error)
                {
                    logger.Debug("Cleaning up temp postgres files");

                    cstep += pstep;
                    SetProgress(cstep);

                    PGSetupMsg("Cleaning up", 95);      

                    string postGresDir = Path.Combine(postgresInstallPath, "installer");
                    DelRd(postGresDir);

                    postGresDir = Path.Combine(postgresInstallPath, "temp");
                    DelRd(postGresDir);
                }

                if (!error)
                {
                    #region Wait for connect

                    cstep += pstep;
                    SetProgress(cstep);

                    // Up to four attempts are made, each after a 1200 ms wait, so a server that
                    // never answers fails after about 4.8 s of waiting. The first successful check
                    // sets ret, stores the password and ends the loop.
                    int i = 0;
                    int j = 4;

                    for (; i < j; i++)
                    {
                        WaitLoop(1200);
                        if (!CheckPGSqlRootPass(rootpass))
                        {
                            if (i + 1 < j)
                                logger.Debug("Postgres not responding yet.  Will retry");
                            else
                            {
                                logger.Debug("Cannot connect to postgress. Install failed");
                                error = true;
                            }
                        }
                        else
                        {
                            logger.Debug("Test connection to postgres ran ok");

                            ret = true;
                            mMySqlPassword = rootpass;

                            break;
                        }
                    }
                    #endregion
                }

                // The result message is shown at 100% whether or not an error occurred, and the
                // bar is set to progressHigh after a one-second pause.
                string ls = "Postgres install " + (error ? "**FAIL**" : "SUCCESS");
                logger.Debug(ls);
                PGSetupMsg(ls, 100);      
                WaitLoop(1000);

                SetProgress(progressHigh);
            }
            catch(Exception ex)
            {
                // An exception leaves ret false and skips the final progress update.
                logger.Error("Postgres install crashed:" + ex.Message, ex);
            }
            finally
            {
            }

            return ret;
        }

        /// <summary>
        /// Downloads tvhost.zip from RepoRootTVHost into OutPath, extracts it into a TVHost folder
        /// under appRootDir and adds a TVHost.lnk shortcut to HulaTeamViewerQS.exe in a subfolder
        /// of the programs folder. Returns true only after the shortcut call; a failed download or
        /// extraction shows a message and returns false.
        /// </summary>
        public bool DoInstallTeamviewHost()
        {
            bool ret = false;
            string s, s1, repo;

            try
            {
                s = "tvhost.zip";
                repo = ServerSetup.getInstance().RepoRootTVHost;
                s1 = CUtils.UriCombine(repo, s);

                string outpath = ServerSetup.getInstance().OutPath;
                string s3 = Path.Combine(outpath, s);

                string tvdir = Path.Combine(appRootDir, @"TVHost");

                string msg = null;

                if (DownloadFileAsynch(s1, s3, "Teamviewer Host") != 0)
                {
                    msg = "Cannot get teamviewer host";
                    logger.Debug(msg);
                    MessageBox.Show(msg);
                }
                else if (!DoExtract(s3, tvdir, "", "", true))
                {
                    msg = "Cannot unzip teamviewer host";
                    logger.Debug(msg);
                    MessageBox.Show(msg);
                }
                else
                {
                    string startupPath;
                    
                    // isWin7 picks StartupLinkUtil.win7Programs, and any other system uses
                    // xpPrograms; the subfolder is created there if it is missing.
                    if (isWin7)
                        startupPath = StartupLinkUtil.win7Programs;
                    else
                        startupPath = StartupLinkUtil.xpPrograms;

                    startupPath = Path.Combine(startupPath, "HulaPOS");

                    if (!Directory.Exists(startupPath)) Directory.CreateDirectory(startupPath);

                    string dest = Path.Combine(appRootDir, @"TVHost\HulaTeamViewerQS.exe");

                    const string linkname = "TVHost.lnk";

                    StartupLinkUtil.CreateShortcut(startupPath, linkname, dest, "Hula POS");

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Install TVHost" + ex.Message, ex);
            }

            return ret;
        }

        public void DoUninstallTeamviewHost()
        {
        }
        #endregion
    }
}
