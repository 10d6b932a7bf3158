/*
 * Connects a terminal machine to the server's shared folders with the Windows "net use" command,
 * copies screen and icon data from the server's data share, and reads the license data the server
 * install left behind. It also holds the uninstall helpers for MSI products, folder trees,
 * shortcut files and the PostgreSQL database. ConnectToT1 returns a mapping code that its callers
 * keep: 2 means the share was already mapped and is left alone, while 1 and 3 mean this code made
 * the mapping and removes it through DisconnectFromT1 in a finally block. Host name, password and
 * terminal number are read from whichever form text boxes match the install mode and the Advanced
 * check box at the moment of each call, so connect and disconnect must run without those fields
 * changing in between. Copy and uninstall steps report through StatusMsg, the list box and the
 * logger, and mostly return -1, 0 or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using System.IO;
using TalroLor;
using log4net;
using System.ServiceProcess;
using Microsoft.Win32;

namespace ServTermInstall
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maps the server data share, copies its screen folder and then its icons folder into
        /// dataRootDir, and returns true only when the mapping worked and both copies returned a
        /// non-negative count. A failed screen copy means the icons copy is not attempted.
        /// </summary>
        private bool ConnectToT1andCopyData()
        {
            bool rtn = false;
            String t1HostShareName = Hula.Paths.DataFolderShareName;
            // Built from the same host name and DataFolderShareName that ConnectToT1 maps below,
            // so the source paths sit under the share this call maps.
            String posDataFrom = GetHostDataShareName();
            bool copyErr = false;
            // Starts at -1 so that an exception thrown before ConnectToT1 returns leaves the
            // finally block with no mapping to remove.
            int mapState = -1;

            try
            {
                mapState = ConnectToT1(t1HostShareName);
                // Codes 1, 2 and 3 all mean the share is reachable; 0 means ConnectToT1 has
                // already shown its own error message.
                if (mapState > 0)
                {

                    if (!copyErr)
                    {
                        listBox1.Items.Add("Copying screen files");
                        // The local target is dataRootDir with the folder name appended directly,
                        // with no separator added, so dataRootDir is expected to end in one.
                        if (CopyAllFiles(ConcatPaths(posDataFrom, "screen"), dataRootDir + "screen") < 0)
                            copyErr = true;
                    }

                    if (!copyErr)
                    {
                        listBox1.Items.Add("Copying icon files");
                        if (CopyAllFiles(ConcatPaths(posDataFrom, "icons"), dataRootDir + "icons") < 0)
                            copyErr = true;
                    }
                    // copyErr is only set by a negative CopyAllFiles result, so reaching true here
                    // means both folder trees copied.
                    if (!copyErr)
                        rtn = true;
                }
            }
            catch (Exception err)
            {
                MyMessages.ErrMsg("Cannot connect to server.\nYou must set up the server first\n" +
                    "You must allow the \\HulaData directory to be shared\n  for the workgroup\n" +
                    "You must create the POS User with the same password\n  that you used on the server");
                MyMessages.LogMsg("ConnectToT1andCopyData():" + err.Message);
            }
            finally
            {
                // Only mappings this call created (1 with the POS user's credentials, 3 without)
                // are removed; a mapping that already existed (2) is left as it was.
                if (mapState == 1 || mapState == 3)
                    DisconnectFromT1(t1HostShareName);
            }
            return rtn;
        }

        /// <summary>
        /// Copies one file and returns 0 both when the local file already exists, which is left
        /// untouched, and when the copy succeeds; it returns -1 when the source is missing or the
        /// copy throws. Callers treat 0 as success in either case.
        /// </summary>
        public int CopyByFile(String netFile, String localFile)
        {
            int rtn = -1;

            try
            {
                FileInfo fi0 = new FileInfo(localFile);
                if (fi0.Exists)
                {
                    // do not overwrite individual files
                    return 0;
                }

                FileInfo fi1 = new FileInfo(netFile);
                if (fi1.Exists)
                {
                    // CopyTo without an overwrite flag throws on an existing target, which the
                    // existence check above keeps from happening.
                    fi1.CopyTo(localFile);
                    rtn = 0;
                }
                else
                {
                    MyMessages.ErrMsg(netFile + " does not exist");
                    logger.Debug("CopyByFile:" + netFile + " ... not found");
                }
            }
            catch (Exception err)
            {
                MyMessages.ErrMsg("Error copying file:" + localFile);
                logger.Debug("Crash CopyByFile(" + netFile + "," + localFile
                    + ") " + err.Message);
            }
            return rtn;
        }

        /// <summary>
        /// Copies a directory tree from netPath to localPath depth first: each subdirectory is
        /// copied by a recursive call before the files at this level. Returns the number of files
        /// at this level only, counting files skipped because they already existed, or -1 on any
        /// failure. For example, a source holding 3 files and one subfolder with 5 files returns 3,
        /// after the inner call has returned 5.
        /// </summary>
        public int CopyAllFiles(String netPath, String localPath)
        {
            int rtn = -1;
            try
            {
                DirectoryInfo dir1 = new DirectoryInfo(netPath);
                // A missing or unreachable source is reported and returns -1 at once, which also
                // aborts every caller further up the recursion.
                if (!dir1.Exists)
                {
                    logger.Debug("Error! Cannot access " + netPath);
                    MyMessages.ErrMsg("Cannot access source directory:" + netPath);
                    return -1;
                }

                DirectoryInfo[] sList = dir1.GetDirectories();
                int n, iCnt = sList.GetLength(0);
                for (n = 0; n < iCnt; n++)
                {
                    String subDir = sList[n].Name;
                    // Any failure in a subfolder aborts the whole copy immediately; files already
                    // copied stay where they are.
                    if (CopyAllFiles(netPath + "\\" + subDir, localPath + "\\" + subDir) < 0)
                        return -1;
                }

                FileInfo[] fList = dir1.GetFiles();
                iCnt = fList.GetLength(0);
                int iRslt = 0;
                bool copyErr = false;

                DirectoryInfo di = new DirectoryInfo(localPath);
                // DirectoryInfo.Create also creates missing parent folders, which is how a
                // recursive call for a subfolder gets its target before this level's own folder
                // exists.
                if (!di.Exists)
                    di.Create();

                ListLogMsg("*** Copying " + iCnt.ToString() + " files to " + localPath);
                // On tab 8, the progress page that btnInstallTerm_Click switches to, the path is
                // cut to its first 30 characters plus "..." to fit the status line; a 45 character
                // path shows as its first 30 characters followed by the dots.
                if (tabControl1.SelectedIndex == 8)
                {
                    int lenx = localPath.Length;
                    String msg1;
                    int maxShown = 30;
                    if (lenx > maxShown)
                        msg1 = localPath.Substring(0, maxShown) + "...";
                    else
                        msg1 = localPath;

                    StatusMsg("copy" + msg1);
                }
                else
                    StatusMsg("Copying files to " + localPath);
                // Lets the form repaint the status text before the blocking copy loop; it also
                // lets queued clicks run, which btnInstallTerm_Click holds off with its inSetup
                // flag.
                System.Windows.Forms.Application.DoEvents();

                for (n = 0; n < iCnt; n++)
                {
                    String fullPath = fList[n].FullName;
                    String fName = fList[n].Name;
                    String localFile = localPath + "\\" + fName;
                    // Stops at the first file that fails, so the remaining files in this folder
                    // are not attempted.
                    if (CopyByFile(fullPath, localFile) < 0)
                    {
                        copyErr = true;
                        break;
                    }
                    iRslt += 1;
                }
                // After a break rtn stays -1 even though earlier files in this folder were copied.
                if (!copyErr)
                    rtn = iRslt;
            }
            catch (Exception err)
            {
                MyMessages.ErrMsg("Error copying files");
                logger.Debug("CopyAllFiles:" + err.Message);
            }
            return rtn;
        }

        /// <summary>
        /// Checks whether the application share on testhost can be reached, trying in turn an
        /// existing mapping, a new mapping with the POS user name and password, and one with no
        /// credentials. Returns true for any of the three; a mapping it made itself is deleted
        /// again before returning, so the check leaves the machine's mappings as it found them.
        /// </summary>
        bool TestConnect(String testhost)
        {
            int rslt = 0;
            String shareName = Hula.Paths.AppFolderShareName;
            String destHost = testhost;
            String shareFromHost = "\\\\" + destHost + "\\" + shareName;
            String mapCmd = "net";
            String mapParm = "use " + shareFromHost + " /USER:" + ServerSetup.getInstance().PosUserName +
                " \"" + GetPosUserPassword() + "\"";
            String r1, r3;
            try
            {
                logger.Debug("Try mapping to host " + destHost);
                // A bare "net use" lists the current mappings; finding the share path in that
                // output, compared in lower case, means it is already mapped.
                r1 = MyProcesses.RunCmd(mapCmd, "use", true, 8500);
                if (r1.ToLower().IndexOf(shareFromHost.ToLower()) > 0)
                {
                    rslt = 2;
                }
                else
                {
                    r1 = MyProcesses.RunCmd(mapCmd, mapParm, true, 8500, true);
                    // Success is judged only by the text that "net" prints, matched
                    // case-insensitively.
                    if (r1.ToLower().IndexOf("completed successfully") > 0)
                    {
                        rslt = 1;
                    }
                    else
                    {
                        // retry without password
                        mapParm = "use " + shareFromHost;
                        r3 = MyProcesses.RunCmd(mapCmd, mapParm, true, 8500);
                        if (r3.ToLower().IndexOf("completed successfully") > 0)
                        {
                            rslt = 3;
                        }
                    }
                }
                // Result 2 is not disconnected because that mapping existed before this check ran.
                if (rslt == 1 || rslt == 3)
                {
                    // disconnect host
                    mapParm = "use " + shareFromHost + " /D";
                    MyProcesses.RunCmd(mapCmd, mapParm, true, 8500, true);
                }
            }
            catch (Exception err)
            {
                MyMessages.LogMsg("TryConnect crashed:" + err.Message);
            }
            // An exception from running the commands is only logged, giving true only if a result
            // code had already been set.
            return rslt > 0;
        }

        /// <summary>
        /// Picks the server name box: in server install mode the Advanced or simple page's box by
        /// cbAdvanced, otherwise the terminal page's box. The text is trimmed, so an all-blank box
        /// yields an empty host name.
        /// </summary>
        private String GetT1Name()
        {
            String rslt;

            if (IsServerInstallMode())
            {
                if (cbAdvanced.Checked)
                    rslt = tbT1Name.Text.Trim();
                else
                    rslt = tbT1Name2.Text.Trim();
            }
            else
                rslt = tbT1Name3.Text.Trim();
            
            return rslt;
        }

        /// <summary>
        /// Returns the POS user password from the page that matches the install mode and Advanced
        /// setting, and stores it in mPosUserPassword as a side effect of every call.
        /// </summary>
        private String GetPosUserPassword()
        {
            String retPass;
            if (IsServerInstallMode())
            {
                if (cbAdvanced.Checked)
                    retPass = tbPosUserPassword.Text.Trim();
                else
                {
                    // On the simple server page the retyped-password box is set to the same value,
                    // so a later comparison against the retyped password sees a match.
                    retPass = tbRetypedPassword.Text = tbPosUserPassword2.Text.Trim();
                }
            }
            else
            {
                retPass = tbHulaPosPass3.Text.Trim();
            }
            mPosUserPassword = retPass;
            return retPass;
        }

        /// <summary>
        /// Server mode takes the retyped password from GetPosUserRetypedPassword; terminal mode
        /// reads its own retype box.
        /// </summary>
        private String GetRetypedUserPassword()
        {
            String retPass;
            if (IsServerInstallMode())
                retPass = GetPosUserRetypedPassword();
            else
                retPass = tbHulaPosPass4.Text.Trim();
            return retPass;
        }

        /// <summary>
        /// Chooses between the Advanced and simple boxes by cbAdvanced alone, without looking at
        /// the install mode.
        /// </summary>
        private String GetAltaId()
        {
            String rslt;
            if (cbAdvanced.Checked)
                rslt = tbGaltenixId.Text.Trim();
            else
                rslt = tbGaltenixId2.Text.Trim();
            return rslt;
        }

        /// <summary>
        /// Uses the same cbAdvanced choice as GetAltaId, so id and key always come from the same
        /// page.
        /// </summary>
        private String GetApiKey()
        {
            String rslt;
            if (cbAdvanced.Checked)
                rslt = tbGaltenixKey.Text.Trim();
            else
                rslt = tbGaltenixKey2.Text.Trim();
            return rslt;
        }

        /// <summary>
        /// Server mode reads tbTerm and terminal mode reads tbTermNo2, trimmed.
        /// </summary>
        private String GetTermNo()
        {
            String rslt;
            if (IsServerInstallMode())
            {
                rslt = tbTerm.Text.Trim();
            }
            else
            {
                rslt = tbTermNo2.Text.Trim();
            }
            return rslt;
        }

        /// <summary>
        /// Returns the terminal number, or 0, which callers take as failure. Text that is not a
        /// whole number gives 0 because TryParse sets the out value to 0; "1" parses but is below
        /// 2, so it is also turned into 0 after the message box.
        /// </summary>
        private int GetTermNoAsInt()
        {
            String tn = GetTermNo();
            int tnv = 0;
            if (Int32.TryParse(tn, out tnv))
            {
                if (tnv < 2 || tnv > MAX_FREE_TERMNUM)
                {
                    tnv = 0; // causes failure -- that is desired
                    MessageBox.Show("Terminal number must be between 2 and 99");
                }
            }
            return tnv;
        }

        /// <summary>
        /// Maps \\host\shareFolderName and returns 0 on failure, 2 if it is already mapped, 1 if
        /// mapped with the POS user name and password, or 3 if mapped with no credentials. A caller
        /// receiving 1 or 3 owns the mapping and must pass the same share name to DisconnectFromT1
        /// to remove it.
        /// </summary>
        private int ConnectToT1(String shareFolderName)
        {
            int rslt = 0; // fail
            String t1Name = GetT1Name();
            String passwd = GetPosUserPassword();
            String shareFrom = "\\\\" + t1Name + "\\" + shareFolderName;
            String mapCmd = "net";
            String mapparm = "use " + shareFrom + " /USER:" + ServerSetup.getInstance().PosUserName +
                " \"" + passwd + "\"";
            String r1, r2;
            StatusMsg("...");
            try
            {
                logger.Debug("Mapping to host " + t1Name);

                // Step 0: test for existence of mapping
                r1 = MyProcesses.RunCmd(mapCmd, "use", true, 8500);
                // The share path is looked for in the lower-cased listing of existing mappings; a
                // hit returns 2 without running any mapping command.
                if (r1.ToLower().IndexOf(shareFrom.ToLower()) > 0)
                {
                    rslt = 2;
                }
                else
                {
                    // Step 1: map t2 to t1
                    r1 = MyProcesses.RunCmd(mapCmd, mapparm, true, 8500, true);
                    // Mapping success is recognised only by the wording in the command output.
                    if (r1.ToLower().IndexOf("completed successfully") > 0)
                    {
                        rslt = 1;
                    }
                    else
                    {
                        // Step 2: retry without password
                        mapparm = "use " + shareFrom;
                        r2 = MyProcesses.RunCmd(mapCmd, mapparm, true, 8500);
                        if (r2.ToLower().IndexOf("completed successfully") > 0)
                        {
                            rslt = 3;
                        }
                        else
                        {
                            // On total failure both outputs and the last command line are logged;
                            // that command is the retry form, which carries no password.
                            MyMessages.ErrMsg("Cannot map to server:" + t1Name);
                            MyMessages.LogMsg("(A):" + r1);
                            MyMessages.LogMsg("(B):" + r2);
                            MyMessages.LogMsg("(C):net " + mapparm);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception leaves the code at 0, so callers do not try to disconnect.
                MyMessages.ErrMsg("Cannot connect to server." + t1Name +
                    "\nYou must run the server setup first\n" +
                    "You must create the POS User with the same password\n  that you used on the server");
                MyMessages.LogMsg("ConnectToT1():" + err.Message);
            }
            return rslt;
        }

        /// <summary>
        /// Maps the server's application share as ConnectToT1 does and takes the license id, api
        /// key and location from the install data the server install left there
        /// (install\install.dat). Returns the ConnectToT1 code, or 0 when the data cannot be read.
        /// </summary>
        private int AutoConnectToT1(String posUserPassword)
        {
            // The application share, not the data share, holds the install folder read below.
            String shareName = Hula.Paths.AppFolderShareName;
            int rc = ConnectToT1(shareName);
            // A failed mapping returns before the try block, so the finally below never tries to
            // disconnect it.
            if (rc < 1) return rc;
            int rslt = rc;
            try
            {
                // Built with AppRemoteShareName for the same host, so the file is read through the
                // share just mapped.
                String datName = Hula.Paths.AppRemoteShareName(GetT1Name()) + "\\install\\install.dat";
                xHexdIni srvIni = new xHexdIni();
                // Both the read result and isLoaded must be true before any values are taken.
                if (srvIni.ReadIni(datName, true) && srvIni.isLoaded())
                {
                    mAltaId = srvIni.IniReadValue("ACONN", "ALTAID");
                    mAltaKey = srvIni.IniReadValue("ACONN", "APK");
                    mLocnStr = srvIni.IniReadValue("ACONN", "LOCN");
                    mLocnName = srvIni.IniReadValue("ACONN", "LOCA_NAME");
                    // The API key is written as *** in the log; only the id and location values
                    // appear.
                    logger.Debug("Server license data:" + mAltaId + ":***:" + mLocnStr + ":" + mLocnName);
                }
                else
                {
                    MyMessages.ErrMsg("Cannot read the server install data:" + datName);
                    // A read failure turns a working mapping code into 0, yet the finally still
                    // removes a mapping this call made, because it tests rc rather than rslt.
                    rslt = 0;
                }
            }
            catch (Exception err)
            {
                MyMessages.LogMsg("AutoConnectToT1():" + err.Message);
                rslt = 0;
            }
            finally
            {
                if (rc == 1 || rc == 3) DisconnectFromT1(shareName);
            }
            return rslt;
        }

        /// <summary>
        /// Removes the mapping of \\host\shareFolderName with "net use ... /D" and returns true
        /// only when the output reports it deleted. The host comes from GetT1Name at this moment,
        /// not from the earlier connect call.
        /// </summary>
        private bool DisconnectFromT1(String shareFolderName)
        {
            bool rslt = false;
            String t1Name = GetT1Name();
            try
            {
                logger.Debug("Disconnecting from host " + t1Name);
                String shareFrom = "\\\\" + t1Name + "\\" + shareFolderName;
                String mapCmd = "use " + shareFrom + " /D";
                String r1 = MyProcesses.RunCmd("net", mapCmd, true, 8500);
                if (r1.ToLower().IndexOf("deleted successfully") > 0)
                {
                    logger.Debug("map removed");
                    rslt = true;
                }
                else
                    logger.Debug("ERROR! Cannot remove mapping");
            }
            catch (Exception err)
            {
                MyMessages.ErrMsg("Error disconnecting from " + t1Name);
                MyMessages.LogMsg("  " + err.Message);
            }
            return rslt;
        }

        private String GetHostAppShareName()
        {
            String t1Name = GetT1Name();
            // For a host box holding T1 this gives \\T1 followed by a backslash and
            // AppFolderShareName.
            string shareSpec1 = "\\\\" + t1Name + "\\" + Hula.Paths.AppFolderShareName;
            return shareSpec1;
        }

        private String GetHostDataShareName()
        {
            String t1Name = GetT1Name();
            // Same host as the application share, joined with DataFolderShareName; this is the
            // share ConnectToT1andCopyData maps.
            string shareSpec2 = "\\\\" + t1Name + "\\" + Hula.Paths.DataFolderShareName;
            return shareSpec2;
        }

        /// <summary>
        /// Install button handler: once setup is done it closes the application; otherwise it
        /// checks the repository URI, downloads the images, prepares an optional picture thread,
        /// runs DoTermInstall and then returns to the page the user came from.
        /// </summary>
        private void btnInstallTerm_Click(object sender, EventArgs e)
        {
            if (setupDone)
            {
                System.Windows.Forms.Application.Exit();
                return;
            }
            // inSetup blocks a second run while one is active, including clicks delivered during
            // the DoEvents calls in the copy loops.
            if (DownLoading() || inSetup)
                return;
            inSetup = true;
            int hereTabId = tabControl1.SelectedIndex;
            // Switches to the progress page, whose index CopyAllFiles checks to shorten its status
            // text.
            SelectTabPage(8);
            lbStatusMsg.Text = "";
            lbProgressBar.Text = "";
            lbFinalMessage.Text = "";
            String uri = ServerSetup.getInstance().RepoUri;
            if(!CheckURL(uri))
            {
                inSetup = false;
                MessageBox.Show("The URI is invalid:" + uri);
            }
            else if (DownloadImages() && !bExited)
            {
                logger.Debug(">>NPIC:" +
                    ServerSetup.getInstance().picCnt + " " +
                    imageDestDir + ":" + tabControl1.SelectedIndex);

                // The picture thread is only created when there are pictures, showing them is
                // enabled and a destination folder is set; it is not started here.
                if (ServerSetup.getInstance().picCnt > 0 
                    && ServerSetup.getInstance().showPix
                    && !String.IsNullOrEmpty(imageDestDir))
                {
                    pixLooper = new PixLoop(pictureBox1);
                    pixThread = new System.Threading.Thread(
                        new System.Threading.ThreadStart(pixLooper.LoopThePix));
                }
                DoTermInstall();
                if (pixThread != null)
                {
                    // Abort and Join only run for a thread that has been started, since a created
                    // but unstarted thread stays Unstarted; TopMost is then cleared.
                    if (pixThread.ThreadState != System.Threading.ThreadState.Unstarted)
                    {
                        pixThread.Abort();
                        pixThread.Join();
                        TopMost = false;
                    }
                }
            }
            inSetup = false;

            // If the install ended on page 7, that page stays on screen instead of returning to
            // the earlier page.
            if (tabControl1.SelectedIndex == 7)
                return; // dont change tabs

            if (hereTabId == 3) // do not allow user to return to retired stage.
                hereTabId = 0;
            SelectTabPage(hereTabId);
        }

        /// <summary>
        /// Looks at the files on disk and sets the Repair or Uninstall radio button. Server
        /// executables mark a server install and the terminal executable a terminal install; either
        /// one is then judged complete or partial from the SETUP RESULT value in the ini file. With
        /// neither, the connector executable alone means a partial install, and psql plus an
        /// existing application or data root folder means a partial install needing database
        /// repair. Returns true when any of these is found.
        /// </summary>
        private bool hasAnInstallation(out bool hasPartialInstall, out bool isServerInstall,
            out bool installWasSuccessful, out bool repairDatabase)
        {
            bool rtn = false;
            // Every output starts false, so only the branch taken sets any of them.
            hasPartialInstall = false;
            isServerInstall = false;
            installWasSuccessful = false;
            repairDatabase = false;

            String hExe = instance.AppRootDirSlash + "HulaPOS\\HulaPOSServer.exe";
            String aExe = instance.AppRootDirSlash + "HulaPOSAdmin\\HulaPOSAdmin.exe";
            String rExe = instance.AppRootDirSlash + "HulaPOSReports\\HulaPOSReports.exe";
            String tExe = instance.AppRootDirSlash + "HulaPOSGui\\WPOS.exe";
            String wExe = instance.AppRootDirSlash + "Connector\\BralaVel.exe";
            String pExe = "C:\\PGSQL\\BIN\\PSQL.exe";

            if (DoesFileExist(hExe) || DoesFileExist(aExe) || DoesFileExist(rExe))
            {
                isServerInstall = true;
                rtn = true;
            }
            else if (DoesFileExist(tExe))
            {
                rtn = true;
            }

            if (rtn)
            {
                // The ini file is read only if it has no data yet, so an already loaded copy is
                // reused.
                if (!iniFile.HasData())
                    iniFile.ReadIni(iniFname, true);
                installWasSuccessful = iniFile.IniReadBool("SETUP", "RESULT");
                // A recorded successful install preselects Uninstall; a missing or false result
                // preselects Repair and marks the install partial.
                if (installWasSuccessful)
                {
                    radRepair.Checked = false;
                    radUninstall.Checked = true;
                }
                else
                {
                    hasPartialInstall = true;
                    radRepair.Checked = true;
                    radUninstall.Checked = false;
                }
            }
            else if (DoesFileExist(wExe))
            {
                rtn = true;
                hasPartialInstall = true;
                radRepair.Checked = true;
                radUninstall.Checked = false;
            }
            else if (DoesFileExist(pExe))
            {
                // psql on its own is not counted; one of the two root folders must also exist.
                if (Directory.Exists(Hula.Paths.AppRootDir)
                    || Directory.Exists(Hula.Paths.DataRootDir))
                {
                    rtn = true;
                    hasPartialInstall = true;
                    radRepair.Checked = true;
                    radUninstall.Checked = false;
                    repairDatabase = true;
                }
            }
            return rtn;
        }

        private void LogStatusMsg(String msg)
        {
            // Shows the message on the form and writes the same text to the debug log.
            StatusMsg(msg);
            logger.Debug(msg);
        }

        private bool IsServerInstallation()
        {
            return bIsServerInstall;
        }

        /// <summary>
        /// Runs a command with a fixed 5.5 second timeout and returns its output text.
        /// </summary>
        private String QuickRun(String cmd, String parm)
        {
            String rslt;
            const int timeoutMs = 5500;
            rslt = TalroLor.MyProcesses.RunCmd(cmd, parm, true, timeoutMs, true, 
                true, 0);
            return rslt;
        }

        /// <summary>
        /// Uninstalls one MSI product found under the unzipped install folder and returns true when
        /// targetDirExe is gone afterwards. It also returns true when the target executable is
        /// already absent or the MSI file is missing, so a caller can continue; false means the
        /// executable survived both attempts or an exception occurred.
        /// </summary>
        private bool QuickUninstall(String subDirExe, String windowTitle,
            String targetDirExe)
        {
            String curDir = null;
            bool rslt = false;
            String stst = "";
            try
            {
                // The MSI is always taken from this fixed subfolder of the application root, with
                // subDirExe appended.
                String basePath = instance.AppRootDirSlash + "install\\5_0_0_0\\unzipped\\";
                String fpath = basePath + subDirExe;
                System.IO.FileInfo fi0 = new System.IO.FileInfo(fpath);
                FileInfo fi1 = new FileInfo(targetDirExe);
                if (!fi1.Exists)
                {
                    // message handled previously. Not an error.
                    rslt = true;
                }
                else if (!fi0.Exists)
                {
                    logger.Debug("Uninstaller file is missing " + fi0.FullName);
                    rslt = true;
                }
                else
                {
                    String cmd = "MSIEXEC.exe";
                    String parm;
                    String msg = "Uninstalling " + windowTitle;
                    LogStatusMsg(msg);
                    // ensure files are removed
                    parm = "/x " + fpath + quietInstallStr;
                    // The current directory is saved before being changed, and the finally block
                    // puts it back even when an exception occurs.
                    curDir = Directory.GetCurrentDirectory();
                    String msiDir = fpath;
                    // fpath always contains a backslash because basePath ends in one, so m is
                    // never -1. For a path ending in unzipped\Pos.msi, msiDir becomes the unzipped
                    // folder and msiName becomes Pos.msi.
                    int m = msiDir.LastIndexOf('\\');
                    msiDir = msiDir.Substring(0, m);
                    Directory.SetCurrentDirectory(msiDir);
                    m = fpath.LastIndexOf('\\');
                    String msiName = fpath.Substring(m + 1);
                    parm = "/x " + msiName + quietInstallStr;

                    if (quTrace) logger.Debug("running uninstall..." + windowTitle);
                    // In test mode the command is only shown and the product counts as removed.
                    if (testUninstallOnly)
                    {
                        System.Windows.Forms.MessageBox.Show("Will run " + cmd + "\n" + parm, "TEST MODE");
                        rslt = true;
                    }
                    else
                    {
                        stst = TalroLor.MyProcesses.RunCmd(cmd, parm, false, 0);
                        if (quTrace)  logger.Debug("...wait 1...");
                        // Completion is awaited by waiting for the Windows Installer process and
                        // then the product's window title, followed by a fixed 7.5 second sleep.
                        TalroLor.MyProcesses.WaitForProcessEnd("Windows Installer");
                        if (quTrace) logger.Debug("...wait 2...");
                        TalroLor.MyProcesses.WaitForProcessEnd(windowTitle);
                        System.Threading.Thread.Sleep(7500);

                        if (quTrace) logger.Debug("...verify...");
                        bool bAbsent = false;
                        // Up to ten checks of the target file with WaitLoop(2000) between them;
                        // the loop stops at the first check that finds it gone.
                        for (int k = 0; k < 10; k++)
                        {
                            fi1.Refresh();
                            if (!fi1.Exists)
                            {
                                bAbsent = true;
                                break;
                            }
                            WaitLoop(2000);
                        }
                        if (bAbsent)
                        {
                            logger.Debug("Uninstalled " + windowTitle);
                            rslt = true;
                        }
                        else
                        {
                            logger.Debug("Failed to uninstall " + windowTitle);
                            logger.Debug("Manual retry");
                            // The retry drops quietInstallStr from the parameters, and only a
                            // single check of the target file follows it.
                            parm = "/x " + msiName;
                            stst = TalroLor.MyProcesses.RunCmd(cmd, parm, false, 0);
                            if (quTrace) logger.Debug("...wait 1...");
                            TalroLor.MyProcesses.WaitForProcessEnd("Windows Installer");
                            if (quTrace) logger.Debug("...wait 2...");
                            TalroLor.MyProcesses.WaitForProcessEnd(windowTitle);

                            if (quTrace) logger.Debug("...recheck...");
                            fi1.Refresh();
                            if (!fi1.Exists)
                            {
                                logger.Debug("Uninstalled " + windowTitle);
                                rslt = true;
                            }
                            else
                            {
                                logger.Debug("Failed to uninstall on retry " + windowTitle);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restoring the saved directory keeps later relative paths in the process working
                // as before this call.
                if (curDir != null) Directory.SetCurrentDirectory(curDir);
            }
            return rslt;
        }

        /// <summary>
        /// Deletes a folder tree: its files first, then each subfolder recursively, then the folder
        /// itself. It declines "\" or "/" and any path that contains both "hulapos" and "\temp", so
        /// a HulaPOS Temp folder and everything below it is kept. With testUninstallOnly set the
        /// walk still runs but nothing is deleted.
        /// </summary>
        private void DelRd(String FolderName)
        {
            if (FolderName.Equals("\\") || FolderName.Equals("/"))
                return;

            String lFolderName = FolderName.ToLower();
            // The test matches substrings of the lower-cased path anywhere, so c:\hulapos\tempdata
            // is also excluded, while c:\other\temp is not.
            if (lFolderName.IndexOf("hulapos") >= 0
                && lFolderName.IndexOf("\\temp") >= 0)
            {
                logger.Debug("Excluding logs from deletion");
                return;
            }
            try
            {
                ServerSetup setupInst = ServerSetup.getInstance();
                DirectoryInfo info = new DirectoryInfo(FolderName);
                if (info.Exists)
                {
                    // delete 1. files 2. subdirs 3. self
                    FileInfo[] files = info.GetFiles();
                    foreach (FileInfo file1 in files)
                    {
                        // Each file has its own try, so one locked or read-only file is logged and
                        // the rest are still deleted.
                        try
                        {
                            if (file1.Exists)
                            {
                                // With tracing on, files whose path contains "icon" are not
                                // logged, and other files only at MsgLev 8 or higher.
                                if (drdTrace)
                                {
                                    int fx = file1.FullName.ToLower().IndexOf("icon");
                                    if (fx < 0)
                                    {
                                        if (setupInst.MsgLev >= 8)
                                            logger.Debug("Deleting " + file1.FullName);
                                    }
                                }
                                if (!testUninstallOnly) file1.Delete();
                            }
                        }
                        catch (Exception err)
                        {
                            logger.Error("DelRD1:" + err.Message, err);
                        }
                    }
                    // delete subdirs
                    DirectoryInfo[] subdirs = info.GetDirectories();
                    foreach (DirectoryInfo dirInfo in subdirs)
                    {
                        if (dirInfo.Exists)
                        {
                            // Each subfolder passes through the same root and Temp checks, so an
                            // excluded folder deeper down survives.
                            DelRd(dirInfo.FullName);
                        }
                    }
                    // delete this dir
                    try
                    {
                        if (!testUninstallOnly)
                        {
                            if (info.Exists)
                            {
                                // Substring(2) drops a drive prefix such as "c:" and the next 13
                                // characters are compared with \hulapos\temp; this only decides
                                // whether the log line is written, and info.Delete runs either
                                // way.
                                if (0 != String.Compare(info.FullName.ToLower().Substring(2),
                                    0, "\\hulapos\\temp", 0, 13))
                                    if (ServerSetup.getInstance().MsgLev >= 8) 
                                        logger.Debug(
                                            "Removing directory:" + info.FullName);
                                // Non-recursive Delete throws if anything remains, such as a
                                // locked file or an excluded Temp folder; the catch below logs it
                                // so the caller's own walk continues.
                                info.Delete();
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // suppress folders that won't remove
                        logger.Error("DelRD3:" + err.Message, err);
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error("DelRd:", err);
                // Only failures outside the per-file and folder-delete blocks reach this message
                // box.
                System.Windows.Forms.MessageBox.Show("DelRD failed" + err.Message);
            }
        }

        /// <summary>
        /// Deletes the HulaPOS shortcut and link files from five folders, then the HulaPOS program
        /// menu folder. An exception stops all remaining deletions and is only logged.
        /// </summary>
        private void RemoveHulaLinks()
        {
            try
            {
                // COMMON DESKTOP   

                String dtDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // COMMON STARTUP
                String stDir = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

                // The first two folders above are SpecialFolder.Desktop and Startup, which are the
                // current user's; these two all-users paths come from StartupLinkUtil.
                String dtDir2 = StartupLinkUtil.allUserDesktopPath;

                String stDir2 = StartupLinkUtil.allUserStartUpPath;

                // COMMON STARTMENU/PROGRAMS

                String instMenuDir;
                // The program menu root differs by Windows version, chosen by isWin7.
                if (isWin7)
                    instMenuDir = StartupLinkUtil.win7Programs;
                else
                    instMenuDir = StartupLinkUtil.xpPrograms;

                String hulaMenuDir = Path.Combine(instMenuDir, "HulaPOS");

                // LNK files to kill
                String[] doomSet = {"POS.lnk", "PrintServer.lnk", "Server.lnk", "Desktop.lnk", "CCA.lnk",
                    "TVHost.lnk", "Connector.lnk", "Hula Docs.url", "Hula Support.url"};

                // Nine names are checked in each of the five folders, so up to 45 files are
                // removed.
                int doomCnt = doomSet.GetLength(0);
                int iDoom;
                String theFile;
                FileInfo fi;
                for (iDoom = 0; iDoom < doomCnt; iDoom++)
                {
                    theFile = Path.Combine(dtDir, doomSet[iDoom]);
                    fi = new FileInfo(theFile);
                    if (fi.Exists) { fi.Delete(); }

                    theFile = Path.Combine(stDir, doomSet[iDoom]);
                    fi = new FileInfo(theFile);
                    if (fi.Exists) { fi.Delete(); }

                    theFile = Path.Combine(dtDir2, doomSet[iDoom]);
                    fi = new FileInfo(theFile);
                    if (fi.Exists) { fi.Delete(); }

                    theFile = Path.Combine(stDir2, doomSet[iDoom]);
                    fi = new FileInfo(theFile);
                    if (fi.Exists) { fi.Delete(); }

                    theFile = Path.Combine(hulaMenuDir, doomSet[iDoom]);
                    fi = new FileInfo(theFile);
                    if (fi.Exists) { fi.Delete(); }
                }

                if (Directory.Exists(hulaMenuDir))
                {
                    // Directory.Delete without the recursive flag succeeds only on an empty
                    // folder; any other file left inside makes it throw, which the catch logs.
                    Directory.Delete(hulaMenuDir);
                }
            }
            catch (Exception err)
            {
                logger.Error("Crash in remove hulalink:" + err.Message, err);
            }
        }

        private void RemoveHulaRExx()
        {
        }

        /// <summary>
        /// Drops the POS database and its user and then resets the root password. It first finds a
        /// root password that works, trying the generated one and then the default; if neither can
        /// run the count query, nothing is dropped.
        /// </summary>
        private void RemoveHulaSqlDb()
        {
            String passCode = BralaVel.GaltenixRegKey.GenerateSqlPass();
            String pgSqlAppName;
            pgSqlAppName = "POSTGRES";
            String pgSqlExePath = TalroLor.MyIO.GetPostgresExePath('\0');
            // A null path or one shorter than five characters is treated as not found, and the
            // method stops after telling the user.
            if (pgSqlExePath == null || pgSqlExePath.Length < 5)
            {
                String stMsg = String.Format("Cannot find {0} executable", pgSqlAppName);
                LogStatusMsg(stMsg);
                System.Windows.Forms.MessageBox.Show(stMsg);
                return;
            }
            String userPass = passCode;
            String sql = "select count(*) from e0";
            StatusMsg("Communicating with " + pgSqlAppName);
            WaitLoop(2);
            String q1 = RunPGSqlCmd(pgSqlExePath, szRootUser, userPass, sql, szPOSDBName);
            bool passWorks = true;
            // Success is recognised by "count" in the output, the column header psql prints for
            // count(*); an empty reply counts as failure.
            if (q1.Length < 1 || q1.IndexOf("count") < 0)
            {
                logger.Debug("Generated password no longer applicable");
                userPass = defaPostgresRootPass;
                q1 = RunPGSqlCmd(pgSqlExePath, szRootUser, userPass, sql, szPOSDBName);
                if (q1.Length < 1 || q1.IndexOf("count") < 0)
                {
                    passWorks = false;
                    logger.Debug("Default password not working");
                    logger.Debug("Database no longer exists or invalid password");
                }
            }
            if (passWorks)
            {
                StatusMsg("Removing database...(this may take a while)");
                WaitLoop(2);
                // The database is dropped before the user because PostgreSQL refuses to drop a
                // role that still owns a database.
                sql = "drop database " + szPOSDBName;
                if (testUninstallOnly)
                {
                    System.Windows.Forms.MessageBox.Show("CMD:" + pgSqlExePath + "\n" + sql, "TEST MODE");
                }
                else
                {
                    // Sent with an empty database name rather than szPOSDBName; PostgreSQL does
                    // not drop the database a session is connected to.
                    q1 = RunPGSqlCmd(pgSqlExePath, szRootUser, userPass, sql, "");
                    logger.Debug("Remove database: " + q1);
                }
                StatusMsg("Removing database user");
                WaitLoop(2);
                logger.Debug("Removing user");
                sql = "drop user " + szPOSDBUser;
                if (testUninstallOnly)
                {
                    System.Windows.Forms.MessageBox.Show(pgSqlExePath + "\n" + sql, "TEST MODE");
                }
                else
                {
                    q1 = RunPGSqlCmd(pgSqlExePath, szRootUser, userPass, sql, "");
                    logger.Debug("Remove user: " + q1);
                }
                StatusMsg("Removing misc data");
                WaitLoop(2);
                // reset root password
                String deenc = IxraNor.RegAccess.Get("SR_ZERO");
                if(deenc.StartsWith("LqS") && deenc.EndsWith("Ym"))
                    deenc = defaPostgresRootPass;
                else
                if (String.IsNullOrEmpty(deenc))
                    deenc = defaPostgresRootPass;
                deenc = defaPostgresRootPass;
                LogStatusMsg("Resetting root password");
                // Single quotes in the password are doubled for the SQL string literal, so a'b is
                // sent as 'a''b'. The statement is run with userPass, the password found to work
                // at the start.
                sql = "alter user " + szRootUser + " with password '" + (deenc ?? "").Replace("'", "''") + "';";
                if (testUninstallOnly)
                {
                    System.Windows.Forms.MessageBox.Show(pgSqlExePath + "\n" + sql, "TEST MODE");
                }
                else
                {
                    q1 = RunPGSqlCmd(pgSqlExePath, szRootUser, userPass, sql, "");
                    logger.Debug("Reset root password: " + q1);
                }
                LogStatusMsg("Database remove finished");
                WaitLoop(2);
            }
        }
    }
}
