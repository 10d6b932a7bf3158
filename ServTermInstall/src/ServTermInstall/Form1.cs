/*
 * Runs the terminal side of an install from a Windows Forms wizard. DoTermInstall checks the form
 * inputs, may rename the computer, and makes sure the POS user exists. It then fetches and starts
 * a connector from the server (T1), registers a license through Altadll, shares local folders,
 * copies and runs the module setups from the server share, and updates ini files, shortcuts,
 * firewall rules and auto logon. Form fields such as setupFailed, appRootDir, outPath and the
 * mAlta* values carry results from step to step, and once setupFailed is set every later guarded
 * step is skipped. The remaining methods check a computer name, read IGNORE.TXT or SCAN.TXT, scan
 * WinNT directory entries for a reachable server, and copy the application files from that
 * server's share.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;      // for RegistryKey
using System.Diagnostics;   // for FileVersionInfo
using System.Management;    // for terminal services
using System.DirectoryServices;     // for find HulaServer
using ICSharpCode.SharpZipLib.Zip;

using TalroLor;
using IxraNor;
using System.Threading;

using System.IO;
using Hula;

namespace ServTermInstall
{
	 public partial class Form1 : System.Windows.Forms.Form
	 {
        private void DoTermInstall()
        {
            // Stage marker reported by the catch block, e.g. "Crashed:750:..." means the app copy
            // block was running; the numbers are labels, not an ascending sequence.
            int where = 0;
            try
            {
                // setupDone is set only after a successful run, so calling this again after
                // success does nothing.
                if (setupDone) return;
                // Only reaching the end of the try block re-enables btnDone; the early returns
                // below leave it disabled.
                this.btnDone.Enabled = false;

                if (isTestDllMode)
                {
                    MessageBox.Show("Running terminal install in test mode");
                    logger.Debug("Terminal install test mode");
                }

                if (GetPosUserPassword().Length < 1)
                {
                    MessageBox.Show("Enter POS User password");
                    return;
                }

                if (GetTermNo().Length < 1)
                {
                    MessageBox.Show("Enter Terminal number");
                    return;
                }
                // A terminal number that converts to 0 is refused here, before any system change
                // is made.
                if (GetTermNoAsInt() == 0)
                {
                    MessageBox.Show("Invalid Terminal number");
                    return;
                }
                
                // **************************************
                // Check and Change Computer Name
                // **************************************
                if (isTestDllMode)
                {
                    // skip for testing
                }
                else if (cbAdvancedTerm.Checked)
                {
                    // **************************************
                    // Change Computer Name for ADVANCED
                    // **************************************
                    string newName = tbT2Name.Text.Trim();
                    // The advanced path renames only when a name was typed; the box then shows
                    // whatever ChangeComputerName returns.
                    if (!isEmptyString(newName))
                    {
                        // change it
                        tbT2Name.Text = ChangeComputerName(newName,false);
                    }
                }
                else
                {
                    // standard change

                    string oldName = ComputerInfo.GetHostName();
                    // The standard name pads the terminal number to three digits, so terminal 5
                    // gives "HULA-T005" and terminal 12 gives "HULA-T012".
                    string newName = String.Format("HULA-T{0:000}",GetTermNoAsInt());
                    bool changeit = false;
                    // With NoTermNameChange set, the name is left alone. Otherwise a rename is
                    // offered if the name is shorter than 3 characters, lacks a HULA or LAB-
                    // prefix (case-insensitive), or differs from the target (case-sensitive). For
                    // example, "LAB-07" passes the prefix test but still differs from "HULA-T005".
                    if(ServerSetup.getInstance().NoTermNameChange)
                    {
                        // leave it alone
                    }
                    else if (oldName.Length < 3) changeit = true;
                    else if (!oldName.ToUpper().StartsWith("HULA") && !oldName.ToUpper().StartsWith("LAB-")) changeit = true;
                    else if (String.Compare(oldName, newName) != 0) changeit = true;
                    if (changeit)
                    {
                        DialogResult res = DialogResult.Yes;
                        // The user must confirm. Answering No keeps the old name, and the install
                        // carries on.
                        res = MessageBox.Show("OK to change name from\n" + oldName + "\nto " + newName + "?", "", MessageBoxButtons.YesNo);
                        if (res == DialogResult.Yes)
                        {
                            logger.Debug("Will change computer name from " + oldName + " to " + newName);
                            // The returned name goes to both newComputerNameChangeTo and the T2
                            // name box.
                            this.newComputerNameChangeTo = tbT2Name.Text = ChangeComputerName(newName, true);
                        }
                    }
                    // POST: newComputerName is the changed name
                }

                // **************************************
                // We are up and running
                // Check Admin Rights (we need them)
                // **************************************
                //
                MyMessages.LogMsg("\r\n*\r\n* Starting Terminal Install\r\n*\r\n*");
                // The admin check runs after the rename step, so a rename may already have been
                // requested before this refusal.
                if (!UserInfo.IsAnAdministrator())
                {
                    MyMessages.ErrMsg("You need administrator privileges to install Hula");
                    return;
                }
                //

                SetProgressMax(100);

                if (isTestDllMode)
                {
                    // skip for testing
                }
                else
                {
                    // A server search runs only when no server name was entered and the password
                    // has at least 2 characters. FindHulaServer scans the network and can take
                    // minutes.
                    if (GetT1Name().Length < 1 && GetPosUserPassword().Length > 1)
                    {
                        // see if we can find the Hula server
                        string srvName = FindHulaServer();
                        if (!isEmptyString(srvName))
                        {
                            // A found server name fills both server name boxes, and GetT1Name
                            // reads it from there.
                            tbT1Name.Text = tbT1Name2.Text = srvName;
                            StatusMsg("Found:" + srvName);
                        }
						else StatusMsg("Cannot find HulaServer on system");
                    }
                    if (GetT1Name().Length < 1)
                    {
                        MessageBox.Show("Cannot continue without a server.  Install Hula Server first");
                        return;
                    }
                    // The server connection is only tried when the id, key or location is missing;
                    // a result below 1 stops the install.
                    if (isEmptyString(mAltaId) || isEmptyString(mAltaKey) || isEmptyString(mLocnStr))
                    {
                        if (AutoConnectToT1(GetPosUserPassword()) < 1) return;
                    }
                    // we now have a T1 name, a POS password, and it connects


                    // **************
                    // Get Alta Stuff if not done
                    // **************
                    if (isEmptyString(mAltaId))
                    {
                        // Missing id and key are taken from their form fields, and an empty field
                        // stops the install with a prompt.
                        mAltaId = GetAltaId();
                        if (GetAltaId().Length < 1)
                        {
                            MessageBox.Show("Enter Lanritec id");
                            return;
                        }
                    }
                    if (isEmptyString(mAltaKey))
                    {

                        mAltaKey = GetApiKey();
                        if (GetApiKey().Length < 1)
                        {
                            MessageBox.Show("Enter ApiKey id");
                            return;
                        }
                    }
                }
                // From here on, every stage is guarded by setupFailed instead of returning, so the
                // final result and the log copy still run.
                setupFailed = false;        // start off right

                string iniWName = null;
                string iniDataName = null;
                where = 15;
                SetProgress(5);

                // **************
                // Create POS User
                // **************
                where = 25;
                string posUser = instance.PosUserName;
                string pw = GetPosUserPassword();

                if (isTestDllMode)
                {
                    // skip for testing
                }
                else
                {
                    if (pw.Length > 0)
                    {
                        // The retyped password is compared only while its box is enabled.
                        if (tbHulaPosPass4.Enabled)
                        {
                            string pw2 = GetRetypedUserPassword();
                            if (!pw2.Equals(pw))
                            {
                                MessageBox.Show("The passwords do not match");
                                return;
                            }
                        }
							// The account is created only when missing; an existing account keeps
							// its current password here. Checking existence again confirms that
							// creation took effect.
							if (!UserInfo.userExists(posUser))
							{
								ListLogMsg("*** Installing POS User");
								bool noExpire = true;
								UserInfo.CreateUserAccount(posUser, pw, noExpire);
								if (!UserInfo.userExists(posUser))
								{
									string msg = "Cannot create HULA POS user";
									MessageBox.Show(msg);
									return;
								}
							}
                    }
                    else if (!UserInfo.userExists(posUser))
                    {
                        MessageBox.Show("You must enter a password for the POS user");
                        return;
                    }

                    where = 50;

                    if (cbManualPkgInst.Checked) MessageBox.Show("Do not change the default install path of the executables", "WARNING!");


                    // Declining this prompt stops the install before any files are touched.
                    if (!cbAdd2Firewall.Checked)
                    {
                        string msg = "You must add the firewall exemptions yourself when the programs activate\nAre you sure you want to do this yourself?";
                        if (!MyMessages.GetYesNoPrompt(msg)) return;
                    }
                    where = 75;
                    // A domain-joined computer only gets an advice message; the install continues.
                    if (!isJoinTypeWorkGroup)
                    {
                        MessageBox.Show("This computer is part of a domain.\nReference this on a STANDALONE system as 127.0.0.1\nor hard code the IPAddress for a MULTI TERMINAL system");
                    }
                    else
                    {
                        if (cbAdvanced.Checked) {
                            MessageBox.Show("If this will be a MULTI TERMINAL system\nmake sure you put all the terminals on the same workgroup\n(" + networkJoinName + ")");
                        }
                    }
                }
                short termID = -1;
                string termIDstr = GetTermNo();
                if (termIDstr.Length < 1)
                {
                    MessageBox.Show("Terminal # cannot be blank");
                    return;
                }
                // TryParse into a short rejects text and values outside -32768..32767, e.g.
                // "40000".
                if (!Int16.TryParse(termIDstr, out termID))
                {
                    MessageBox.Show("Invalid terminal number");
                    return;
                }
                if (termID < 2)
                {
                    MessageBox.Show("Terminal number must be higher than 1");
                }
                else if (termID > MAX_FREE_TERMNUM)
                {
                    MessageBox.Show("Terminal number cannot be more than " + Form1.MAX_FREE_TERMNUM.ToString());
                }
                if (GetT1Name().Length < 1)
                {
                    MessageBox.Show("Server name/IPAddress cannot be blank");
                    return;
                }

                where = 100;
                // Choices are saved to the ini file before the long steps, and WriteIni persists
                // them to iniFname.
                this.iniFile.IniWriteValue("ACONN", "ALTAID", this.tbGaltenixId.Text.Trim());
                this.iniFile.IniWriteValue("ACONN", "TERM", termID.ToString());
                this.iniFile.IniWriteValue("ACONN", "SERNO", this.tbSerNo.Text.Trim());
                this.iniFile.IniWriteBool("SETUP", "CREATESHORTCUTS", this.cbCreateStartupShortcuts.Checked);
                this.iniFile.IniWriteBool("SETUP", "ADD2FIREWALL", this.cbAdd2Firewall.Checked);
                this.iniFile.IniWriteBool("SETUP", "INSTALL_PRINT", this.cbInstallPrintServer.Checked);
                this.iniFile.IniWriteValue("SETUP", "T1_NAME", GetT1Name());
                this.iniFile.WriteIni(this.iniFname, true);

                //
                // **************************************
                // Start the show
                // **************************************
                //
                iniWName = null;
                iniDataName = null;


                // outPath receives the downloaded zips and the version table, so it is created if
                // missing.
                var outPathDirName = new DirectoryInfo(outPath);
                if (!outPathDirName.Exists) outPathDirName.Create();
                Application.DoEvents();
                if (this.pixThread != null)
                {
                    this.pixThread.Start();
                }
                // Terminal 1 is kept for the server, so this path installs only terminal numbers
                // of 2 or more.
                if (termID == 1)
                {
                    MessageBox.Show("Terminal 1 is reserved for the server");
                    return;
                }

                if (isTestDllMode)
                {
                    logger.Debug("TestDLLmode.  Bypassing connector install");
                }
                else if(!IsProcessRunning("HulaPOS BralaVel"))
                {
                    string localPath = outPath + "bralaVelSetup.zip";
                    string unzipDir = outPath + unzippedDir + "/connector";
                    string fileFilter = "";
                    FileInfo checkFileInfo = null;
                    FileInfo bralaVelExeInfo = null;

                    bool isPossibleOverWrite = true;
                    bool copySetup = false;
                    bool copyClientExe = false;
                    // Update apps folder to test whether to copy down
                    checkFileInfo = new FileInfo(appRootDir + "/connector/BralaVel.exe");
                    // The connector setup is fetched only if BralaVel.exe is missing under
                    // appRootDir/connector. The client zip is fetched only if client32.exe is
                    // missing there.
                    if (!checkFileInfo.Exists)
                    {
                        copySetup = true;       // we need to install it
                    }
                    string localClientZipPath = outPath + "client32.zip";
                    FileInfo checkClientInfo = new FileInfo(
                        ConcatPathToFilename(appRootDir, "connector\\client32.exe"));
                    if (!setupFailed && !checkClientInfo.Exists)
                    {
                        copyClientExe = true;       // we need to install it
                    }


                    if (copySetup || copyClientExe)
                    {
                        // A result above 0 means the share is reachable. Only codes 1 and 3 lead
                        // to a disconnect afterwards; other positive codes leave the share
                        // connected.
                        int rc = ConnectToT1(Paths.AppFolderShareName);
                        if (rc > 0)
                        {
                            try
                            {
                                string remoteSharedPath = "";
                                // search T1 shared name & out path for match to get shared path directory
                                int j = outPath.IndexOf("install");         // we want to keep \install\files\etc
                                if (j > 0)
                                {

                                    remoteSharedPath = ConcatPaths(GetHostAppShareName(), outPath.Substring(j));
                                }
                                else
                                {
                                    logger.Debug("ERROR! Cannot get correct host path");
                                    setupFailed = true;
                                }
                                if (!setupFailed && copySetup)
                                {
                                    string filename = "bralaVelSetup.zip";
                                    string remotePath = ConcatPathToFilename(remoteSharedPath, filename);
                                    string localCopy = ConcatPathToFilename(outPath, filename);
                                    // A negative CopyByFile result marks failure, and a
                                    // setupFailed flag left by the first copy blocks the second.
                                    if (CopyByFile(remotePath, localCopy) < 0) setupFailed = true;
                                }
                                if (!setupFailed && copyClientExe)
                                {
                                    string filename = "client32.zip";
                                    string remotePath = ConcatPathToFilename(remoteSharedPath, filename);
                                    string localCopy = ConcatPathToFilename(outPath, filename);
                                    if (CopyByFile(remotePath, localCopy) < 0) setupFailed = true;
                                }
                            }
                            catch (Exception ee)
                            {
                                MyMessages.ErrMsg("Cannot connect to T1");
                                MyMessages.LogMsg("Error map to T1(A)" + ee.Message);
                                setupFailed = true;
                            }
                            if (rc == 1 || rc == 3) DisconnectFromT1(Paths.AppFolderShareName);
                        }
                        else
                        {
                            setupFailed = true;
                        }
                    }

                    where = 230;
                    // Extraction and install run only when something was downloaded and every copy
                    // succeeded.
                    if ((copySetup || copyClientExe) && !setupFailed)
                    {
                        checkFileInfo = new FileInfo(unzipDir + "/Setup.exe");
                        FileInfo srcFileInfo = new FileInfo(unzipDir + "/BralaVelSetup.msi");
                        string dest = ConcatPaths(appRootDir, "connector");
                        bralaVelExeInfo = new FileInfo(ConcatPathToFilename(dest, "BralaVel.exe"));
                        // If Setup.exe and the msi are already unpacked, AutoNoOnExist skips
                        // re-extraction without asking; otherwise the user chooses.
                        if (checkFileInfo.Exists && srcFileInfo.Exists)
                        {
                            if (instance.AutoNoOnExist)
                            {
                                myform.listBox1.Items.Add("Connector exists. Will not unzip");
                                isPossibleOverWrite = false;

                            }
                            else
                            {
                            DialogResult resp = MessageBox.Show("Destination files exist.\nUnzip again?", "BralaVelSetup", MessageBoxButtons.YesNo);
                            if (resp == DialogResult.No) isPossibleOverWrite = false;
                        }
                        }
                        if (isPossibleOverWrite)
                        {
                            FastZip fz = new FastZip();
                            fz.CreateEmptyDirectories = true;
                            fz.RestoreDateTimeOnExtract = true;
                            StatusMsg("Extracting ...");
                            // Each zip is extracted only if it was just downloaded. The setup zip
                            // goes to unzipDir, while the client zip goes straight into the
                            // connector folder.
                            if (copySetup) fz.ExtractZip(localPath, unzipDir, fileFilter);
                            // FileInfo caches existence from when it was created, so Refresh is
                            // needed for the check below to see the extracted files.
                            checkFileInfo.Refresh();
                            srcFileInfo.Refresh();
                            if (copyClientExe) fz.ExtractZip(localClientZipPath, dest, fileFilter);
                            StatusMsg("");
                        }
                            // The installer runs only when both setup files are present and the
                            // connector executable was not already there.
                            if (checkFileInfo.Exists && srcFileInfo.Exists && !bralaVelExeInfo.Exists)
                            {
                            if (instance.UseMsiExec)
                            {
                                string msiName = ConcatPathToFilename(unzipDir, "bralaVelSetup.msi");
                                // msiexec receives a backslash path in quotes followed by
                                // quietInstallStr.
                                msiName = msiName.Replace('/', '\\');
                                string iArgs = "/i \"" + msiName + "\"" + quietInstallStr;
                                MyProcesses.RunCmd("MSIEXEC.exe", iArgs, false, 0);
                                // Waits for the installer process, then for the connector window
                                // title, then one more second, before the executable is looked
                                // for.
                                MyProcesses.WaitForProcessEnd("Windows Installer");
                            }
                            else
                            {
                                string fullExeName = Path.Combine(unzipDir, "Setup.exe");
                                MyProcesses.RunCmd(fullExeName, "", false, 0);
                            }
                            WaitForProcessEnd("HulaPOS Connector");
                            Thread.Sleep(1000);
                        }
                    }
                    if (!setupFailed)
                    {
                        // The connector is started from its own folder. The working directory is
                        // switched and then restored. For example, ".../connector/BralaVel.exe"
                        // gives ".../connector/" up to the last '/'.
                        string fullExeName = appRootDir + "connector/BralaVel.exe";
                        if (DoesFileExist(fullExeName))
                        {
                            appRootDir = AddSlash(appRootDir);
                            FireWall.AddToFirewall(appRootDir + "Connector\\BralaVel.exe", "BralaVel", isWin7);
                            // start it from its own directory
                            int x = fullExeName.LastIndexOf('/');
                            string dirName = fullExeName.Substring(0, x + 1);
                            string curDir = Directory.GetCurrentDirectory();
                            Directory.SetCurrentDirectory(dirName);
                            MyProcesses.RunCmd(fullExeName, "-fromSetup", false, 0);
                            Directory.SetCurrentDirectory(curDir);
                        }
                        else
                        {
                            MessageBox.Show("Setup failed");
                            setupFailed = true;
                        }
                    }
                    // This pause gives the started connector time to come up before licensing.
                    WaitLoop(1000);
                }
                SetProgress(10);

                //
                // **************************************
                // Install / Verify license
                // **************************************
                //
                ListLogMsg("*** Validating license");

                // testDllStatus reports the license result to test mode; setupFailed alone gates
                // the later steps.
                testDllStatus = true;
                if (!DoAPITermInstall(termIDstr))
                {
                    MessageBox.Show("License install for terminal failed");
                    setupFailed = true;
                    testDllStatus = false;
                }
                else if (isTestDllMode)
                {
                    MessageBox.Show("License for terminal installed", "Testing");

                }

                // Test mode forces setupFailed, so every later guarded step is skipped and
                // setupDone stays false.
                if (isTestDllMode)
                {
                    setupFailed = true;
                    logger.Debug("Setting setup to fail - test mode");
                    MessageBox.Show("Bypassing rest of terminal install");
                }

                SetProgress(20);
                //
                // share out the HULAPOS directory
                //
                if (!setupFailed)
                {
                    ListLogMsg("*** Checking for shared folder");
                    Application.DoEvents();
                    where = 150;

                    string sname = Paths.AppFolderShareName;
                    string dname;
                    string sdescr;

                    if (!setupFailed)
                    {
                        // Each share is created only if it does not already exist. XP uses
                        // DoXpShare, and other systems use DoWin7ShareUsingNet with the POS user.
                        // A return of 2 means already shared and 1 means shared.
                        if (!ComputerInfo.CheckIfShared(sname))
                        {
                            ListLogMsg("*** Creating app shared folder");
                            int cc = 0;
                            dname = "C:\\HulaPOS";
                            sdescr = "HulaPOS Share";

                            if (isWinXP)
                            {
                                where = 155;
                                cc = ComputerInfo.DoXpShare(sname, dname, sdescr);
                            }
                            else
                            {
                                where = 175;
                                cc = ComputerInfo.DoWin7ShareUsingNet(sname, dname, sdescr, posUser);
                            }

                            if (cc == 2) StatusMsg("HulaPOS directory already shared");
                            else if (cc == 1) StatusMsg("HulaPOS directory shared");
                            else
                            {
                                // A failed share only asks for a manual share; it does not set
                                // setupFailed.
                                StatusMsg("Share of HulaPOS failed");

                                string msg = "Please share the C:\\HulaPOS folder manually as hulapos$ with read/write access";
                                MessageBox.Show(msg);
                                logger.Debug(msg);
                            }

                        }
                    }

                    // ****
                    // share out the HulaData directory
                    // ****
                    sname = Paths.DataFolderShareName;

                    where = 250;

                    SetProgress(30);

                    if (!setupFailed)
                    {
                        if (!ComputerInfo.CheckIfShared(Paths.DataFolderShareName))
                        {
                            ListLogMsg("*** Creating data shared folder");

                            int cc = 0;
                            dname = "C:\\HulaData";
                            sdescr = "HulaData Share";

                            if (isWinXP)
                            {
                                where = 255;
                                cc = ComputerInfo.DoXpShare(Paths.DataFolderShareName, dname, sdescr);
                            }
                            else
                            {
                                where = 275;
                                cc = ComputerInfo.DoWin7ShareUsingNet(Paths.DataFolderShareName, dname, sdescr, posUser);
                            }

                            if (cc == 2) StatusMsg("HulaData directory already shared");
                            else if (cc == 1) StatusMsg("HulaData directory shared");
                            else
                            {
                                StatusMsg("Share HulaData failed");
                                string msg = "Please share the C:\\HulaData folder manually as huladata$ with read/write access";

                                MessageBox.Show(msg);
                                logger.Debug(msg);
                            }
                        }
                    }
                }


                SetProgress(40);
                //
                // copy from T1 to T2
                //
                where = 750;
                if (!setupFailed)
                {
                    ListLogMsg("*** Copying Apps from server");
                    // Apps are copied before data, and a failure in either stops the later steps.
                    if (!ConnectToT1andCopyApps()) setupFailed = true;
                }

                SetProgress(50);
                where = 775;
                if (!setupFailed)
                {
                    ListLogMsg("*** Copying Data from server");
                    if (!ConnectToT1andCopyData()) setupFailed = true;
                }



                // ****
                // Install Modules
                // ****

                where = 850;
                if (!setupFailed)
                {
                    string exeName1;
                    string exeName2;
                    string exeName3;
                    string exeNameNeutral;
                    // UseMsiExec selects per-module msi names; otherwise each module zip is
                    // expected to contain a setup.exe.
                    if(instance.UseMsiExec) 
					{
                        exeName1 = "PosSetup.msi";
                        exeName2 = "DesktopSetup.msi";
                        exeName3 = "PrintServerSetup.msi";
                    }
                    else
                    {
                        exeNameNeutral = "setup.exe";
                        exeName1 = exeNameNeutral;
                        exeName2 = exeNameNeutral;
                        exeName3 = exeNameNeutral;
                    }


                    ZipWinSetup zipW = new ZipWinSetup(
                        "hulaPos.zip", "HulaPOS PointOfSale", exeName1, "HulaPOSGui", ConcatPaths(appRootDir, "HulaPOSGui"));
                    ZipWinSetup zipDesk = new ZipWinSetup(
                        "desktop.zip", "HulaPOS Desktop", exeName2, "DeskTop", ConcatPaths(appRootDir, "DeskTop"));
                    ZipWinSetup zipPS = new ZipWinSetup(
                        "printServer.zip", "HulaPOS Print Server", exeName3, "PrintServer", ConcatPaths(appRootDir, "PrintServer"));
                    // Modules install in this order: POS, print server, desktop. The loop stops at
                    // the first module whose unzip, setup or exe check fails.
                    ZipWinSetup[] zipModules = { zipW, zipPS, zipDesk };

                    int iMax = zipModules.GetLength(0);
                    SetProgress(60);
                    where = 900;

                    if (!setupFailed)
                    {
                        for (int j = 0; j < iMax && !setupFailed; j++)
                        {
                            ListLogMsg("*** Installing executables " + (j + 1) + " " + zipModules[j].exeName + " " + zipModules[j].windowTitle);
                            where = 925;
                            string localDir = ConcatPaths(outPath, unzippedDir);
                            // Every module unpacks into the same outPath/unzippedDir folder, and
                            // setup is then run from there.
                            setupFailed = !zipModules[j].unzip(outPath, localDir);
                            if (!setupFailed)
                            {
                                setupFailed = !zipModules[j].setup(localDir);
                                string searchPath = zipModules[j].setupDest;
                                if (!setupFailed && searchPath.Length > 0)
                                {
                                    // verify the .exe files exists
                                    if (!DoesFileExist(ConcatPathToFilename(searchPath, "*.exe"))) setupFailed = true;

                                }
                            }
                            else ListLogMsg(" setup failed for " + zipModules[j].exeName);
                            where = 975;
                            ListLogMsg(" Cleaning up temp files");
                            Thread.Sleep(500);
                        }
                    }
                }
                Application.DoEvents();

                SetProgress(70);

                where = 1450;
                if (!setupFailed)
                {
                    // Each ini update gates the next one, so a failure here skips the term map,
                    // the hardware monitor file and everything after.
                    if (!UpdateWposIni())
                    {
                        setupFailed = true;
                    }
                }
                SetProgress(75);
                where = 1460;
                if (!setupFailed)
                {
                    if (!UpdateTermMapIni())
                    {
                        setupFailed = true;
                    }
                }

                SetProgress(77);
                if (!setupFailed)
                {
                    ListLogMsg("*** Updating hardwaremonitorsetup.ini ***");
                    // The section tag is "T" plus the terminal number as typed, e.g. "5" gives
                    // "T5" and "05" gives "T05".
                    if (!UpdateHardwareMonitorSetupIni("T" + GetTermNo()))
                    {
                        setupFailed = true;
                    }
                }

                //
                // **************************************
                // VERSION TABLE 
                // RECREATE FROM OFFICIAL DISTRIBUTIVES
                // **************************************
                //
   
                SetProgress(80);
                where = 1500;
                if (!setupFailed)
                {
                    ListLogMsg("*** Downloading Version table");
                    string tabFileName = "version.txt";
                    IxraNor.VersionTable.VersionTable local = new IxraNor.VersionTable.VersionTable();
                    // version.txt was copied into outPath by ConnectToT1andCopyApps. It is loaded,
                    // given time stamps, and saved with a null name.
                    local.load(outPath + tabFileName);
                    local.GetTimeStamps();
                    local.save(null);
                }

                SetProgress(85);
                where = 1050;
                if (!setupFailed)
                {
                    ListLogMsg("*** Setup Shortcuts");
                    MakeShortCuts(false);
                }
                SetProgress(90);

                where = 1200;
                if (!setupFailed)
                {
                    if (cbAdd2Firewall.Checked)
                    {
                        ListLogMsg("*** Adding to firewall exceptions");
                        appRootDir = AddSlash(appRootDir);
                        // The print server rule is added only when the print server option is
                        // checked. Any rule that fails to add fails the install.
                        if (!setupFailed && cbInstallPrintServer.Checked && !FireWall.AddToFirewall(appRootDir + "PrintServer\\PrintServer.exe", "PrintServer", isWin7))
                            setupFailed = true;
                        if (!setupFailed && !FireWall.AddToFirewall(appRootDir + "Desktop\\Desktop.exe", "Hula Desktop", isWin7)) setupFailed = true;
                    }
                }

                where = 1240;
                // The installing user's logon name is stored in the registry even when setup
                // failed.
                string installUser = UserInfo.GetLogonName();
                RegAccess.Put("InstallUser", installUser);

                where = 1250;

                if (!setupFailed && !isTestDllMode)
                {
                    logger.Debug("Setting up auto logon");
                    DoSetAutoLogon();
                }
                where = 1290;
                if (!setupFailed)
                {
                    LogXstep("Writing temp terminal data", where);

                    // The terminal registry keys are written to install\Terminal.dat under
                    // appRootDir.
                    string tempFilename = Path.Combine(appRootDir, @"install\Terminal.dat");
                    BralaVel.GaltenixRegKey.WriteRegKeysToFile(tempFilename, false);
                }

                where = 1300;

                if (isTestDllMode)
                {
                }
                else if (setupFailed)
                {
                    MessageBox.Show("The install failed.  You can retry or\ncheck the logfile in\n\\HulaPOS\\TEMP directory");
                }
                else
                {
                    // Success is persisted as SETUP/RESULT, and the install buttons are disabled
                    // so the run cannot be repeated.
                    setupDone = true;
                    this.iniFile.IniWriteBool("SETUP", "RESULT", setupDone);
                    this.iniFile.WriteIni(this.iniFname, true);
                    this.btnInstall2.Enabled = this.btnContinue.Enabled = false;
                    this.btnCancel2.Text = "Done";
                }
                where = 1350;

                if (isTestDllMode)
                {
                    // bypass it
                }
                else
                {
                    if (!setupFailed)
                    {
                        // The uninstaller is fetched only after a successful non-test run.
                        DoGetUninstaller(false);
                    }
                }

                SetProgress(100);

                ListLogMsg("*** FINISHED");
                SetTabPageSuccessOrFail();
                this.btnDone.Enabled = true;

            }
            catch (Exception err)
            {
                // Any exception in the steps lands here with the stage marker. setupDone stays
                // false, so the install can be retried.
                logger.Debug("Crashed:" + where.ToString() + ":" + err.Message);
                MessageBox.Show("Crashed (" + where.ToString() + ")");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the log is always copied.
                CopyTheLog(2);
            }
        }


        /// <summary>
        /// Registers the terminal license through Altadll and returns true on success; termNumStr
        /// is not read. A stored station SID leads to Reinstall, which counts as success when the
        /// reply contains "reinstalled". Otherwise Install uses mAltaId, mAltaKey and mLocnStr, and
        /// succeeds unless the reply contains "fail" or buf2 comes back empty. A license check
        /// reporting "is paid up" then sets success either way. An exception keeps whatever ret
        /// held when it was thrown.
        /// </summary>
        bool DoAPITermInstall(string termNumStr)
        {
            bool ret = false;
            int formRet;
            string formRetStr;
            string buf2;
            int buf1Int;
            string buf1;

            try
            {
                Altadll gh = new Altadll();
                gh.ReadRegData();
                if (!String.IsNullOrEmpty(Altadll.stationSID))
                {
                    // station info stored, use reinstall
                    gh.Reinstall("id1", Altadll.stationSID, out formRet, out formRetStr);
                    logger.Debug("Install " + mAltaId + ":" + mLocnStr + ":" + formRet.ToString() + ":" + formRetStr);

                    if (formRetStr.ToLower().IndexOf("reinstalled") >= 0) ret = true;

                }
                else
                {
                    gh.Install(mAltaId, mAltaKey, "id1", mLocnStr, out formRet, out formRetStr, out buf2);
                    logger.Debug("Install " + mAltaId + ":" + mLocnStr + ":" + formRet.ToString() + ":" + formRetStr + ":" + buf2);


                    if (formRetStr.ToLower().IndexOf("fail") >= 0)
                    {
                        // bad
                    }
                    else if (String.IsNullOrEmpty(buf2))
                    {
                        // bad
                    }
                    else
                    {
                        ret = true;
                    }
                }

                // check if paid up
                gh.DoCheckLicense("id1", out buf1Int, out buf1, out buf2);
                if (buf1.ToLower().IndexOf("is paid up") >= 0) ret = true;

            }
            catch (Exception pox)
            {
                logger.Error("DoAPITermInstall:" + pox.Message, pox);
            }
            return ret;
        }


        /// <summary>
        /// Accepts only ASCII letters, digits and underscores, with no underscore first. An empty
        /// string is invalid. "T_2" passes, while "_T2" and "HULA-T005" fail (the hyphen is
        /// rejected).
        /// </summary>
        private bool isValidComputerName(string s)
        {
            // letters or digits or underscore and not begin with underscore
            bool ret = true;
            int ix;
            int n = s.Length;
            if (n > 0)
            {
                for (ix = 0; ix < n; ix++)
                {
                    char c = s[ix];
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') ||
                        (c == '_' && ix > 0)) { }
                    else
                    {
                        ret = false;
                        break;
                    }
                }
            }
            else ret = false;
            if (!ret) StatusMsg("Computer name has invalid characters");
            return ret;
        }

        /// <summary>
        /// Reads IGNORE.TXT from the current directory. It returns null when the file is missing or
        /// cannot be opened, and otherwise an array trimmed to the entries read.
        /// </summary>
        public string[] LoadIgnoreList()
        {
            string[] ret = null;
            try
            {
                string fname = "IGNORE.TXT";
                if (CUtils.fileExist(fname))
                {
                    using (TextReader tr = new StreamReader(fname))
                    {
                        // max 25 ignore entries
                        ret = new string[25];
                        int count = 0;
                        string txtline;
                        // Stops at 25 entries or end of file. Only leading spaces are skipped, so
                        // a tab-indented line counts as content.
                        while (count < ret.Length && (txtline = tr.ReadLine()) != null)
                        {
                            string trimmed = txtline.TrimStart(' ');
                            // Blank lines and lines whose first non-space character is ';' or '#'
                            // are comments. A '!' line ends the list, and kept lines are stored
                            // untrimmed.
                            if (trimmed.Length == 0 || trimmed[0] == ';' || trimmed[0] == '#') continue;
                            if (trimmed[0] == '!') break;
                            ret[count++] = txtline;
                        }
                        // Trims the 25 slots down to the entries read, e.g. 3 entries give a
                        // 3-element array. A read error after allocation returns the untrimmed
                        // 25-slot array.
                        if (count < ret.Length)
                        {
                            System.Array.Resize<string>(ref ret, count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Same rules as LoadIgnoreList, applied to SCAN.TXT: at most 25 lines, comments skipped,
        /// '!' ends the list, lines kept untrimmed.
        /// </summary>
        public string[] LoadScanList()
        {
            string[] ret = null;
            try
            {
                string fname1 = "SCAN.TXT";
                if (CUtils.fileExist(fname1))
                {
                    TextReader tr = new StreamReader("SCAN.TXT");
                    // max 25 scan dirs
                    ret = new string[25];

                    int ix;
                    int j = ret.GetLength(0);
                    for (ix = 0; ix < j; )
                    {
                        string txtline = tr.ReadLine();
                        if (txtline == null) break;
                        int n = txtline.Length;
                        int kk;
                        // kk ends on the first non-space character, or at n when the line is all
                        // spaces.
                        for (kk = 0; kk < n; kk++)
                        {
                            if (txtline[kk] != ' ') break;
                        }
                        // All-space lines and lines starting with ';' or '#' are skipped;
                        // LastIndexOf here only tests whether the character is one of the two.
                        if (kk >= n || ";#".LastIndexOf(txtline[kk]) > -1) continue;
                        if (txtline[kk] == '!') break;
                        ret[ix++] = txtline;
                    }
                    if (ix < j)
                    {
                        System.Array.Resize<string>(ref ret, ix);
                    }
                    tr.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            return ret;

        }
        /// <summary>
        /// Lists each domain or workgroup under the WinNT: provider and each computer in it. It
        /// skips the SCHEMA entry and this machine, and keeps the first name that TestConnect
        /// accepts. Returns "" when none is found.
        /// </summary>
        public string FindHulaServer()
        {
            // if we are joined to a domain, we need to scan the domain
            StatusMsg("Searching for Hula server on system.  This may take a few minutes.");
            string myName = System.Environment.MachineName;
            string srvName = "";
            // search the workgroup
            DirectoryEntry root = new DirectoryEntry("WinNT:");
            foreach (DirectoryEntry domain in root.Children)
            {
                foreach (DirectoryEntry computer in domain.Children)
                {
                    string cName = computer.Name.ToUpper();
                    if (cName == "SCHEMA") continue;
                    if (cName == myName) continue;
                    if (TestConnect(cName))
                    {
                        srvName = cName;
                        // This break leaves only the inner loop, so a match in a later domain
                        // replaces one found earlier.
                        break;
                    }
                }
            }
            StatusMsg("");
            return srvName;
        }

        /// <summary>
        /// Returns true only when the app share connects and every required copy succeeds. The five
        /// install files come from the server share's install subpath into outPath, and the
        /// optional TVHost executable goes into the matching folder under appRootDir.
        /// </summary>
        private bool ConnectToT1andCopyApps()
        {
            bool ret = false;
            string shareResName = Hula.Paths.AppFolderShareName;
            bool copyErr = false;
            // -1 marks "not connected", so the finally block does not disconnect when ConnectToT1
            // threw or never ran.
            int rc = -1;       // no connection yet
            try
            {
                rc = ConnectToT1(shareResName);
                if (rc > 0)
                {
                    string[] filesToCopy = {
                                                "desktop.zip",
                                                "hulaPos.zip",
                                                "printServer.zip",
                                                "uninstall.zip",
                                                "version.txt"};

                    int kk = filesToCopy.GetLength(0);

                    // If "install" is not found past index 0, the copy loop is skipped without
                    // setting copyErr.
                    int j = outPath.IndexOf("install");
                    if (j > 0)
                    {
                        string remoteShared = Hula.Paths.AppRemoteShareName(GetT1Name());
                        string remoteSharedPath = ConcatPaths(remoteShared, outPath.Substring(j));
                        for (j = 0; j < kk; j++)
                        {
                            string remTest = ConcatPathToFilename(remoteSharedPath, filesToCopy[j]);
                            string localTest = ConcatPathToFilename(outPath, filesToCopy[j]);
                            remTest = CUtils.BackSlashPathString(remTest);
                            localTest = CUtils.BackSlashPathString(localTest);
                            // The first failed file stops the loop, and the remaining files are
                            // not copied.
                            if (CopyByFile(remTest, localTest) < 0)
                            {
                                copyErr = true;
                                break;
                            }
                        }

                    }


                    if (!copyErr)
                    {
                        // this also needs to be copied
                        string remoteShared = Hula.Paths.AppRemoteShareName(GetT1Name());
                        string remoteTVapp = @"TVHost\HulaTeamViewerQS.exe";
                        string remTest = ConcatPathToFilename(remoteShared, remoteTVapp);
                        string localTest = ConcatPathToFilename(appRootDir, remoteTVapp);
                        remTest = CUtils.BackSlashPathString(remTest);
                        localTest = CUtils.BackSlashPathString(localTest);

                        // This executable is optional. If it is absent on the server, nothing is
                        // copied and the result is unaffected.
                        if (MyIO.DoesFileExist(remTest))
                        {
                            int k = localTest.LastIndexOf('\\');
                            if (k > 0)
                            {
                                string localDir = localTest.Substring(0, k);
                                // The target folder is created first, because the copy needs an
                                // existing directory.
                                if (!Directory.Exists(localDir)) Directory.CreateDirectory(localDir);
                                if (CopyByFile(remTest, localTest) < 0)
                                {
                                    copyErr = true;
                                }
                            }
                        }
                    }
                    if (!copyErr) ret = true;
                }
            }
            catch (Exception err)
            {
                // Any exception is reported as a server connection problem and leaves ret false.
                MyMessages.ErrMsg("Cannot connect to server.\nYou must set up the server first\nYou must allow the \\HulaPOS directory to be shared\n  for the workgroup\nYou must create the POS User with the same password\n  that you used on the server");
                MyMessages.LogMsg("ConnectToT1andCopyApps():" + err.Message);
            }
            finally
            {
                // Disconnects only for connection codes 1 and 3, matching the connector step in
                // DoTermInstall.
                if (rc == 1 || rc == 3) DisconnectFromT1(shareResName);
            }
            return ret;
        }		// ConnectToT1andCopyApps

    }
}
