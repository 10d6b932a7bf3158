/*
 * Runs the whole server-side install as one long form method, in a fixed order. It first validates
 * the form input and checks for administrator rights. It then validates the license through API
 * calls and installs or verifies PostgreSQL. After that it creates the Windows POS user and the
 * network shares, sets up the connector, replaces the database passwords, and downloads and
 * unpacks the templates, schema and application packages. Last, it rewrites the ini files,
 * shortcuts and firewall rules. Each stage after validation runs only while the shared setupFailed
 * flag is false, and serverInstallStep is set before each stage so a crash message names the last
 * stage reached. Any return, normal or early, still passes through the finally block, which
 * removes setup files, copies the log and exits the application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.DirectoryServices;
using System.Security.Principal;

using TalroLor;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

using Hula;

using WelbeTix;
using BralaVel;
using IxraNor;

namespace ServTermInstall
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Runs on the form's thread, since it shows message boxes and reads and writes controls
        /// directly. When the method ends, the application exits through the finally block, so a
        /// caller cannot run it twice in one session.
        /// </summary>
        private void DoServerInstall()
        {
            
            // Stage marker that appears only in log lines and in the crash message. The values
            // mostly rise, but not strictly: both share stages reuse 155 and 175, and 920 follows
            // 975.
            int serverInstallStep = 0;
            string posUserPass;
            string msg;
 
            try
            {
                // The progress bar runs from 0 to 100, so every later SetProgress value is a
                // percentage of the whole install.
                SetProgressMax(100);
                SetProgress(0);

                // setupDone becomes true only after a fully successful run at the end of this
                // method. Returning here still reaches the finally block, which exits the
                // application.
                if (setupDone)
                {
                    // do nothing
                    return;
                }


                // Get user values from the form fields
                if (isTestDllMode)
                {
                    MessageBox.Show("Running server install in test mode");
                    logger.Debug("Server install test mode");
                }
                GetSetupData();


                // On a false result the install stops without a message here. The out value is the
                // POS user password that is stored in the ini file below.
                if (!ValidatePOSUserPasswords(out posUserPass))
                {
                    return;
                }


                // Counts pending ini edits, so the ini file is rewritten to disk only when at
                // least one value changed.
                int iniChanges = 0;
                if (mySqlPassIsFromField())
                {
                    // An empty SQL password from the field is never written, so the existing
                    // SQL/PASS entry is left as it is.
                    string _s = GetMySqlPass();
                    if (_s.Length > 0)
                    {
                        iniFile.IniWriteValue("SQL", "PASS", GetMySqlPass());
                        iniChanges++;
                    }

                }
                // The length must be greater than 1, so a one-character password is not stored.
                // Two or more characters are written to POSUSER/PASS.
                if (posUserPass.Length > 1)
                {
                    iniFile.IniWriteValue("POSUSER", "PASS", posUserPass);
                    iniChanges++;
                }
                if (iniChanges > 0)
                    iniFile.WriteIni(iniFname, true);


                // Disables Done for the length of the install. Only the advanced branch of the
                // finally block enables it again.
                btnDone.Enabled = false;

                MyMessages.LogMsg("\r\n*\r\n***** Starting Server Install *****\r\n*\r\n*");
                // Runs after the ini writes above, so those values are already saved when a
                // non-administrator is turned away. mustQuit marks that the session should end.
                if (!TalroLor.UserInfo.IsAnAdministrator())
                {
                    MessageBox.Show("You need administrator privileges to install Hula\nTo run under Windows7, open explorer\nand browse to where you downloaded this executable\nright click and select Run as Administrator");
                    logger.Debug("Requires administrator privileges");
                    mustQuit = true;
                    return;
                }

                // Test mode skips the check for an earlier install entirely.
                if (isTestDllMode)
                {
                }
                else if (iniFile.IniReadBool("SETUP", "RESULT"))
                {
                    // SETUP/RESULT is written true only at the end of a successful run. These two
                    // files confirm that the earlier run really left the server and the connector
                    // in place.
                    FileInfo hulaPosFinfo = new FileInfo(Paths.AppSubdir("HulaPOSServer\\HulaPOSServer.exe"));
                    FileInfo hulaAconnFinfo = new FileInfo(Paths.AppSubdir("connector\\BralaVel.exe"));
                    // Both files present means the earlier install finished. A true flag with
                    // either file missing means a partial install, and the user is told to clean
                    // it up first. Either way the session is marked to quit.
                    if (hulaPosFinfo.Exists && hulaAconnFinfo.Exists)
                    {
                        MessageBox.Show("A successful install was already done");
                        mustQuit = true;
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Please clean up previous install before reinstalling");
                        mustQuit = true;
                        return;
                    }
                }

                // Validate data from form
                if (mAltaId.Length < 1)
                {
                    MessageBox.Show("Lanritec Id cannot be blank");
                    return;
                }

                // The password is trimmed, so a value made only of spaces counts as blank.
                regAltaPassword = tbGaltenixPassword.Text.Trim();
                if (regAltaPassword.Length < 1)
                {
                    MessageBox.Show("Lanritec password cannot be blank");
                    return;
                }

                // The name must be 2 to 15 characters long. For example, "T1" passes, while a
                // 16-character name stops the install, because the message says terminals are told
                // apart by the first 15 characters.
                int comLength = origComputerName.Length;
                if (comLength < 2)
                {
                    MessageBox.Show("Computer name must be at least 2 characters\nEx. T1 for terminal 1\n    AltaDeli_1");
                    return;
                }
                if (comLength > 15)
                {
                    MessageBox.Show("WARNING! Computer name is more than 15 characters\nHula requires a unique computer name within the\n first 15 characters to identify the terminals");
                    return;
                }


                // Clears the failure flag for this run. From here on each stage tests it and skips
                // its work once any earlier stage has set it.
                setupFailed = false;

                string _mySqlPassword = null;
                string _appsDir = null;
                // -1 means that no server version has been parsed yet. It is reset again before
                // the version query.
                int gotVersion = -1;

                string fsn;

                // The serial number is optional. An empty value passes here and becomes "1" later.
                // A non-empty value must parse as an int, so "12a" and values above int.MaxValue
                // are rejected.
                fsn = tbSerNo.Text.Trim();
                if (fsn.Length > 0)
                {
                    int ti;
                    if (!int.TryParse(fsn, out ti))
                    {
                        MessageBox.Show("The serial number needs to be numeric");
                        return;
                    }
                }

                if (cbManualPkgInst.Checked)
                    MessageBox.Show("Do not change the default install path of the executables", "WARNING!");

                // In simple mode the firewall, startup-shortcut and desktop options are forced on.
                // Their checkbox states are saved to the ini file and read again by the firewall
                // stage. In advanced mode, answering No to the prompt aborts the install.
                if (!cbAdvanced.Checked)
                {
                    cbAdd2Firewall.Checked = true;
                    cbCreateStartupShortcuts.Checked = true;
                    cbPOSonDesktop.Checked = true;
                }
                else
                {
                    msg = "You must add the firewall exemptions yourself when the programs activate\n"
                        + "Are you sure you want to do this yourself?";
                    if (!MyMessages.GetYesNoPrompt(msg))
                        return;
                }



                /////////////////////////////////////////
                // Ready to start process - validate the alta password 
                serverInstallStep = 10;
                // First network step. A bad password ends the install directly, without setting
                // setupFailed.
                if (!DoAPIValidatePassword(mAltaId, regAltaPassword))
                {
                    logger.Debug("Invalid password:" + mAltaId);
                    MessageBox.Show("Invalid password");
                    return;
                }

                serverInstallStep = 20;
                if (!setupFailed)
                {
                    // Given our altaid and password, check and install the license to create a data directory
                    testDllStatus = true;
                    // testDllStatus is set true before the call and false on any license failure,
                    // so it reports the outcome of both license steps.
                    if (!DoAPIServerInstall())
                    {
                        setupFailed = true;
                        testDllStatus = false;
                    } else if (isTestDllMode)
                    {
                        MessageBox.Show("License for server installed", "Testing");
                    }
                }

                serverInstallStep = 30;
                if (!setupFailed)
                {
                    // Runs only when the server license above succeeded. It installs the license
                    // for this terminal after a one-second pause.
                    LogXstep("*** Check POS authorization",serverInstallStep);
                    StatusMsg("Validating POS");
                    WaitLoop(1000);
                    if (!DoAPIServerTermInstall())
                    {
                        setupFailed = true;
                        testDllStatus = false;
                    } else if (isTestDllMode)
                    {
                        MessageBox.Show("License for T1 installed", "Testing");
                    }
                }

                // check for sql installation
                serverInstallStep = 60;
                SetProgress(4);
                ListLogMsg("Verifying SQL path");
                // sqlIsInstalled ends up false when the database check reports that the POS
                // database does not exist. sqlExeFound turns false only when the PostgreSQL
                // install fails.
                bool sqlIsInstalled = false;
                bool sqlExeFound = true;
                // sqlExe starts as the stored psql path, which may be null, and is replaced after
                // a successful install below.
                string sqlExe = mysqlExePath;
                if (isTestDllMode)
                {
                } else if (!setupFailed)
                {
                    if (mysqlExePath != null)
                        ListLogMsg("Need to verify Sql installation");
                    else
                        ListLogMsg("SQL database needs to be installed first");

                    // Starts the busy animation before the long PostgreSQL install.
                    if (pixThread != null) pixThread.Start();

                    string trypass = defaPostgresRootPass;
                    // The install is tried with the default root password. On success, the psql
                    // path is looked up again and the password fields are filled from
                    // mMySqlPassword, so later steps use the password the install left behind.
                    if (!DoInstallPostGres(trypass, 5, 17))
                    {
                        MessageBox.Show("Postgres install failed\nIt may need to be installed manually");
                        setupFailed = true;
                        sqlExeFound = false;
                    }
                    else
                    {
                        sqlExe = mysqlExePath = TalroLor.MyIO.GetPostgresExePath('\0');

                        sMySqlPassConfirmed = "reg";
                        tbMySqlPassword2.Text = tbMySqlPassword.Text = trypass = mMySqlPassword;

                        if (ServerSetup.getInstance().usingTestSetupFile)
                            logger.Debug("^H" + mMySqlPassword + "*O" + GetMySqlPass() + "&H");
                    }
                }
                if (isTestDllMode)
                {
                }
                else if (!setupFailed)
                {
                    // An empty password stops the install. The message differs depending on
                    // whether the user typed something into the field or left it empty.
                    string sqlpass = myform.GetMySqlPass();
                    if (sqlpass.Length < 1)
                    {
                        if (HasSqlPassFldEntry())
                        {
                            MessageBox.Show("The SQL root user password is invalid");
                            if (ServerSetup.getInstance().usingTestSetupFile)
                            {
                                logger.Debug("Invalid SQL root user password (" + sqlpass + ")");
                            }
                        }
                        else
                        {
                            MessageBox.Show("Please enter the password for SQL root user");
                            logger.Debug("EMPTY PASSWORD:" + sqlpass);
                        }
                        return;
                    }

                    serverInstallStep = 70;

                    string sqlRet;

                    logger.Debug("checking server version");
                    string show_vers_cmd = "show server_version";
                    // Asks the server for its version using the current root password. An empty
                    // reply means the password or the connection failed.
                    sqlRet = RunPGSqlCmd(sqlExe, szRootUser, sqlpass, show_vers_cmd, null);
                    gotVersion = -1;

                    // Falls back to the default root password. If that works, the default is
                    // adopted into both fields and mMySqlPassword, and the confirmation marker is
                    // set to "kb". If it also fails, the process error text is logged and the
                    // install stops.
                    if (isEmptyString(sqlRet))
                    {
                        sqlpass = defaPostgresRootPass;
                        sqlRet = RunPGSqlCmd(sqlExe, szRootUser, sqlpass, show_vers_cmd, null);
                        if (isEmptyString(sqlRet))
                        {
                            string baderr = "Cannot communicate with postgres SQL (B):";
                            logger.Debug(baderr + MyProcesses.RunCmdError);
                            if (ServerSetup.getInstance().usingTestSetupFile) logger.Debug("abc" + sqlpass + "xyz:" + show_vers_cmd);
                            MessageBox.Show(baderr);
                            return;
                        }
                        logger.Debug("Using default postgress password");
                        tbMySqlPassword2.Text = tbMySqlPassword.Text = sqlpass;
                        this.mMySqlPassword = sqlpass;
                        sMySqlPassConfirmed = "kb";
                    }

                    if (!isEmptyString(sqlRet))
                    {
                        logger.Debug("Double checking server version");
                        // From here show_vers_cmd holds an error message instead of the query. A
                        // null value means no error, and a non-null value makes the block at the
                        // end of this section report the error and stop.
                        show_vers_cmd = null;
                        // psql prints the column header, a dashed separator line, and then the
                        // value. gotVersion becomes the index just after the last three dashes,
                        // where the value's line begins. When "server_version" is absent it stays
                        // -1, and that becomes the "Cannot get version number" error.
                        if (sqlRet.IndexOf("server_version") >= 0)
                        {
                            gotVersion = sqlRet.LastIndexOf("---");
                            if (gotVersion > 0) gotVersion += 3;
                        }

                        if (gotVersion < 0)
                        {
                            show_vers_cmd = "Cannot get version number";
                        }
                        else
                        {
                            // A working password typed by the user is kept in the registry under
                            // SR_ZERO and in regOldSqlRootPass. The failure path below deletes
                            // both again.
                            if (mySqlPassIsFromField())
                            {
                                RegAccess.Put("SR_ZERO", sqlpass);
                                regOldSqlRootPass = sqlpass;
                            }

                            string old_pg_version = "";
                            int from = gotVersion;

                            int len = sqlRet.Length;
                            int st = -1;
                            int counter = 0;
                            // Skips line breaks and spaces until the first digit or dot, then
                            // collects digits and dots. It stops at the next line break or at any
                            // other character. For example, "\r\n 9.6.17\r\n(1 row)" gives st at
                            // '9' and stops at the following '\r', which yields "9.6.17". A value
                            // like "9.6beta" stops at 'b' and yields "9.6".
                            for (; from < len; from++)
                            {
                                char c = sqlRet[from];
                                if ((c == '.') || (c >= '0' && c <= '9'))
                                {
                                    if (st < 0) st = from;
                                    counter++;
                                }
                                else
                                {
                                    if (c == ' ')
                                    {
                                    }
                                    else if (c == '\r' || c == '\n')
                                    {
                                        if (counter > 0)
                                            break;
                                    }
                                    else
                                        break;
                                }
                            }
                            // st > 0 holds whenever digits were found, because the header always
                            // comes before them. Spaces inside the range are kept, so "12.3 (x"
                            // yields "12.3 " with a trailing space. The result is only logged.
                            if (st > 0 && from > st)
                                old_pg_version = sqlRet.Substring(st, from - st);

                            if (old_pg_version.Length < 1)
                                logger.Debug("Cannot get version number");
                            else
                                logger.Debug("Using version:" + old_pg_version);
                        }
                    }

                    if (show_vers_cmd != null)
                    {
                    } else if (gotVersion < 0)
                        show_vers_cmd = "Invalid SQL Password (version check)";
                    else
                    {
                        SetProgress(18);
                        // Lists the databases with the POS database name. Only the process error
                        // text is inspected: "authentication failed" turns into an error. " does
                        // not exist" means the POS database is absent. Anything else counts as
                        // installed. A match at index 0 is not counted, because the tests use > 0.
                        sqlRet = RunPGSqlCmd(sqlExe, szRootUser, sqlpass, szShowDatabases, szPOSDBName);
                        if (MyProcesses.RunCmdError.LastIndexOf("authentication failed") > 0)
                        {
                            show_vers_cmd = "Invalid SQL password (authenticate)";
                        } else if (MyProcesses.RunCmdError.LastIndexOf(" does not exist") > 0)
                        {
                            sqlIsInstalled = false;
                        } else 
                            sqlIsInstalled = true;
                    }

                    // On any SQL error, the saved root password is dropped from the registry, the
                    // field and regOldSqlRootPass. The password boxes and their labels are shown
                    // and enabled again, so the user can type a new password and retry.
                    if (show_vers_cmd != null)
                    {
                        MessageBox.Show(show_vers_cmd);
                        MyMessages.LogMsg("SQL Check failed:" + show_vers_cmd + ":" + sqlRet);

                        regOldSqlRootPass = "";
                        RegAccess.DeleteKey("SR_ZERO");
                        tbMySqlPassword2.Text = tbMySqlPassword.Text = "";
                        tbMySqlPassword2.Enabled = tbMySqlPassword.Enabled = true;
                        tbMySqlPassword2.Visible = tbMySqlPassword.Visible = true;
                        lbMySqlMirrorPage.Visible = lbSqlWarn.Visible = lbSql01.Visible = false;
                        lbSql02_2.Visible = lbSql01_2.Visible = lbSql00_2.Visible = true;
                        
                        lbSql02_2.Enabled = lbSql01_2.Enabled = lbSql00_2.Enabled = true;

                        tbMySqlPassword.BackColor = tbMySqlPassword2.BackColor
                                = SystemColors.Window;
                        return;
                    }
                }


                if (!sqlExeFound)
                {
                    setupFailed = true;
                }

                serverInstallStep = 80;
                string serNo;
                if (!setupFailed)
                {
                    // Trimmed serial number, where an empty value becomes "1"; it is only assigned
                    // when no stage has failed.
                    serNo = tbSerNo.Text.Trim();
                    if (serNo.Length < 1)
                    {
                        serNo = "1";
                    }
                }

                serverInstallStep = 100;
                ListLogMsg("** POS USER **");
                string uname = "";
                string pw1 = "";
                string pw2 = "";
                if (!setupFailed)
                {
                    // Both password boxes must be filled before anything touches the Windows
                    // account.
                    uname = instance.PosUserName;
                    pw1 = GetPosUserPassword();
                    pw2 = GetPosUserRetypedPassword();
                    if (pw1.Length < 1 || pw2.Length < 1)
                    {
                        MessageBox.Show("Please enter the Windows HulaPOS user password");
                        return;
                    }
                }

                if (isTestDllMode)
                {

                } else if (!setupFailed)
                {
                    if (pw1.Length > 0)
                    {
                        if (!pw2.Equals(pw1))
                        {
                            MessageBox.Show("The passwords do not match");
                            return;
                        }

                        // The account is created only when it is missing, with a password that
                        // never expires. Success is checked by looking the user up again, not by a
                        // return value. An existing account keeps its current password.
                        if (!TalroLor.UserInfo.userExists(uname))
                        {
                            ListLogMsg("*** Installing POS User:" + uname);
                            msg = "Cannot create HULA POS user";
                            bool isPasswordNeverExpires = true;
                            TalroLor.UserInfo.CreateUserAccount(uname, pw1, isPasswordNeverExpires);
                            if (!TalroLor.UserInfo.userExists(uname))
                            {
                                MessageBox.Show(msg);
                                return;
                            }
                            ListLogMsg("Created:" + uname + " user");
                        }
                        else logger.Debug("**. Hula user already exists:" + uname + ".**");

                    }
                    else
                    {
                        // they didn't elect to set a password
                        if (!TalroLor.UserInfo.userExists(uname))
                        {
                            MessageBox.Show("You must enter a password for the POS user");
                            return;
                        }
                        logger.Debug("** Hula user already exists:" + uname + "**");
                    }
                }





                SetProgress(20);

                // Simple mode only reports whether the machine is in a domain or a workgroup.
                // Advanced mode shows the addressing advice for that join type.
                if (setupFailed) { }
                else if (!cbAdvanced2.Checked)
                {
                    string str = "";
                    if (!isJoinTypeWorkGroup)
                        str = "DOMAIN";
                    else
                        str = "WORKGROUP";
                    StatusMsg(str);
                }
                else
                {
                    if (isJoinTypeWorkGroup == false)
                    {
                        MessageBox.Show("This computer is part of a domain.\nReference this on a STANDALONE system as 127.0.0.1\nor hard code the IPAddress for a MULTI TERMINAL system");
                    } else
                    {
                        MessageBox.Show("If this will be a MULTI TERMINAL system\nmake sure you put all the terminals on the same workgroup\n(" + networkJoinName + ")");
                    }
                }



                // This check runs after the license, database and Windows user steps, so whatever
                // those steps changed is still in place when it returns.
                string terminalNo = tbTerm.Text.Trim();
                int tix = terminalNo.Length;
                if (tix < 1)
                {
                    MessageBox.Show("Terminal # cannot be blank");
                    return;
                }


                 // Starting a thread that has already started throws ThreadStateException, so the
                 // animation is started only when it is still Unstarted.
                 if (pixThread != null)
                 {
                    // start clock animation if it isn't running
                    if (pixThread.ThreadState == System.Threading.ThreadState.Unstarted)
                        pixThread.Start();
                 }

                 if (!setupFailed)
                 {
                     //
                     // Save the iniFile
                     //
                     iniFile.IniWriteValue("ACONN", "ALTAID", mAltaId);
                     iniFile.IniWriteValue("ACONN", "TERM", terminalNo);
                     if (regAltaPassword.Length > 0)
                         iniFile.IniWriteValue("ACONN", "ALTAPASS", regAltaPassword);
                     iniFile.IniWriteValue("ACONN", "APK", mAltaKey);

                     // new - add setup options for post install
                     iniFile.IniWriteBool("SETUP", "CREATESHORTCUTS", cbCreateStartupShortcuts.Checked);
                     iniFile.IniWriteBool("SETUP", "ADD2FIREWALL", cbAdd2Firewall.Checked);
                     iniFile.IniWriteBool("SETUP", "POS_ON_DESKTOP", cbPOSonDesktop.Checked);
                     iniFile.IniWriteBool("SETUP", "INSTALL_PRINT", cbInstallPrintServer.Checked);

                     // new - restaurant type
                     int _ti;
                     // The template index comes from indexRestType when that is 0 or more.
                     // Otherwise it comes from cmbRestType2 in simple mode or cmbRestType in
                     // advanced mode. The template stage later picks the template the same way.
                     if (indexRestType > -1)
                         _ti = indexRestType;
                     else if (!cbAdvanced.Checked)
                         _ti = cmbRestType2.SelectedIndex;
                     else _ti = cmbRestType.SelectedIndex;
                     iniFile.IniWriteValue("SETUP", "TEMPLATE", _ti.ToString());

                     // The name is always read from cmbRestType2, even when the index came from
                     // cmbRestType, so the two lists must hold their items in the same order. An
                     // index of -1 stores an empty name.
                     string _ts = _ti > -1 ? cmbRestType2.Items[_ti].ToString() : "";
                     iniFile.IniWriteValue("SETUP", "TEMPLATE_NAME", _ts);
                     iniFile.WriteIni(iniFname, true);
                     logger.Debug("Selected Template:" + _ti + ":" + _ts);

                 }


                serverInstallStep = 150;
                ListLogMsg("Creating app sharename");
                // The application root folder is shared only when no share with this name exists
                // yet.
                string newShareName = Paths.AppFolderShareName;
                if (isTestDllMode)
                {
                }
                else if (setupFailed)
                {
                } else if (!TalroLor.ComputerInfo.CheckIfShared(newShareName))
                {
                    int shareRslt;
                    string sharePath;
                    shareRslt = 0;
                    sharePath = Paths.AppRootDir;
                    string newShareDescription = "HulaPOS Share";

                    // XP and later systems use different share helpers. Only the later one is
                    // given the POS user name. The stage marker switches to 155 or 175 so a crash
                    // names the helper that was running.
                    if (isWinXP)
                    {
                        serverInstallStep = 155;
                        shareRslt = TalroLor.ComputerInfo.DoXpShare(newShareName, sharePath, newShareDescription);
                    }
                    else
                    {
                        serverInstallStep = 175;
                        shareRslt = TalroLor.ComputerInfo.DoWin7ShareUsingNet(newShareName, sharePath, newShareDescription, uname);
                    }

                    // Return codes: 2 means the folder is now shared, 1 means it was already
                    // shared, and any other value is a failure. A failure only asks the user to
                    // share the folder by hand; it does not set setupFailed.
                    if (shareRslt == 2)
                        StatusMsg(sharePath + " directory shared");
                    else if (shareRslt == 1)
                        StatusMsg(sharePath + " directory already shared");
                    else
                    {
                        StatusMsg("Share failed.  Follow instructions to manually share the application folder");
                        string shareMsg = "Please share the " + sharePath + " folder manually as " + newShareName 
                            + " with read/write access";
                        MessageBox.Show(shareMsg);
                        logger.Debug(shareMsg + " " + shareRslt);
                    }
                }

                serverInstallStep = 160;
                ListLogMsg("Creating data sharename");
                newShareName = Paths.DataFolderShareName;
                if (isTestDllMode)
                {
                }
                else if (setupFailed)
                {
                }
                else if (!TalroLor.ComputerInfo.CheckIfShared(newShareName))
                {
                    int shareRslt;
                    shareRslt = 0;
                    string sharePath;
                    sharePath = Paths.DataRootDir;
                    // The data root is created first, so the share has a folder to point at.
                    if (!System.IO.Directory.Exists(sharePath))
                        System.IO.Directory.CreateDirectory(sharePath);

                    string newShareDescription = "HulaPOS Data Share";

                    if (isWinXP)
                    {
                        serverInstallStep = 155;
                        shareRslt = TalroLor.ComputerInfo.DoXpShare(newShareName, sharePath, newShareDescription);
                    }
                    else
                    {
                        serverInstallStep = 175;
                        shareRslt = TalroLor.ComputerInfo.DoWin7ShareUsingNet(newShareName, sharePath, newShareDescription, uname);
                    }

                    if (shareRslt == 2)
                        StatusMsg(sharePath + " directory shared");
                    else if (shareRslt == 1)
                        StatusMsg(sharePath + " directory already shared");
                    else
                    {
                        StatusMsg("Share failed.  Follow instructions to manually share the application folder");
                        string shareMsg = "Please share the " + sharePath + " folder manually as " + newShareName
                            + " with read/write access";
                        MessageBox.Show(shareMsg);
                        logger.Debug(shareMsg + " " + shareRslt);
                    }
                }

                serverInstallStep = 190;
                string serverAppFolderExe = ConcatPathToFilename(ConcatPaths(appRootDir, "HulaPOSServer"), "HulaPOSServer.exe");
                string hulaPOSAdminExe = ConcatPathToFilename(ConcatPaths(appRootDir, "HulaPOSAdmin"), "HulaPOSAdmin.exe");
                string hulaPOSReportsExe = ConcatPathToFilename(ConcatPaths(appRootDir, "HulaPOSReports"), "HulaPOSReports.exe");


                // create the out dir 
                DirectoryInfo outDir = new DirectoryInfo(outPath);
                if (!outDir.Exists)
                    outDir.Create();


                SetProgress(22);
                serverInstallStep = 200;

                if (isTestDllMode)
                {
                    logger.Debug("TEST MODE - bypassing connector/client setup");
                } else if (!setupFailed)
                {
                    // If the connector process is already running, the whole connector and client
                    // block is skipped.
                    if (!MyProcesses.IsProcessRunning("HulaPOS Connector"))
                    {
                        ListLogMsg("*** Setup BralaVel");
                        string azip = outPath + "bralaVelSetup.zip";
                        string aunzipped = outPath + unzippedDir + "/connector";
                        string fileFilter = "";

                        FileInfo exeFinfo = null, msiFinfo = null, hulaExeFinfo = null;
                        FileInfo acExeFinfo = null;
                        bool doUnzip = true;

                        // The connector package is downloaded only when the connector exe is
                        // missing under appRootDir. A negative result from the download helper
                        // means failure.
                        hulaExeFinfo = new FileInfo(appRootDir + "/connector/BralaVel.exe");
                        if (!hulaExeFinfo.Exists)
                        {
                            ListLogMsg("... downloading connector");
                            int result = DownloadGenericAsynch("bralaVelSetup.zip", "BralaVel");
                            if (result < 0) setupFailed = true;

                        }

                        serverInstallStep = 220;
                        string clAzip = outPath + "client32.zip";
                        // Presence is tested in outPath, while the archive is extracted into the
                        // connector folder below.
                        FileInfo clfinfo = new FileInfo(ConcatPathToFilename(outPath, "client32.exe"));
                        if (!setupFailed && !clfinfo.Exists)
                        {
                            ListLogMsg("... downloading client");
                            int result = DownloadGenericAsynch("client32.zip", "Client");
                            if (result < 0) setupFailed = true;
                        }


                        serverInstallStep = 230;
                        exeFinfo = new FileInfo(aunzipped + "/Setup.exe");
                        msiFinfo = new FileInfo(aunzipped + "/BralaVelSetup.msi");

                        string acfolder = ConcatPaths(appRootDir, "connector");
                        acExeFinfo = new FileInfo(ConcatPathToFilename(acfolder, "BralaVel.exe"));
                        if (!setupFailed && !Directory.Exists(acfolder))
                        {
                            Directory.CreateDirectory(acfolder);
                        }

                        serverInstallStep = 240;
                        string hulaClientFinfoPath = ConcatPathToFilename(acfolder, "client32.exe");
                        FileInfo hulaClientFinfo = new FileInfo(hulaClientFinfoPath);
                        // client32.zip is unpacked into the connector folder when client32.exe is
                        // not there yet.
                        if (!setupFailed && !hulaClientFinfo.Exists)
                        {
                            ListLogMsg("... extracting connector");
                            if (!DoExtract(clAzip, acfolder, fileFilter))
                                setupFailed = true;
                        }

                        serverInstallStep = 300;
                        SetProgress(24);
                        ListLogMsg("*** Validating Install");
                        // When the connector exe is already installed, or its setup files are
                        // already unpacked, the user is asked whether to unzip again.
                        // AutoNoOnExist answers no without asking.
                        if (!setupFailed && (hulaExeFinfo.Exists || (exeFinfo.Exists && msiFinfo.Exists)))
                        {
                            if (instance.AutoNoOnExist)
                            {
                                myform.listBox1.Items.Add("Connector exists. Will not unzip");
                                doUnzip = false;
                            }
                            else
                            {
                                DialogResult dr = MessageBox.Show("Destination files exist.\nUnzip again?", "BralaVelSetup", MessageBoxButtons.YesNo);
                                if (dr == DialogResult.No)
                                    doUnzip = false;
                            }
                        }

                        serverInstallStep = 325;
                        if (!setupFailed && doUnzip)
                        {
                            if (!DoExtract(azip, aunzipped, fileFilter))
                                setupFailed = true;
                        }

                        serverInstallStep = 350;
                        if (!setupFailed)
                        {
                            // FileInfo caches whether the file existed when it was created, so
                            // these objects must be refreshed to see files that the extraction
                            // just produced.
                            acExeFinfo.Refresh();
                            msiFinfo.Refresh();
                            exeFinfo.Refresh();

                            // The installer runs only when both setup files are present and the
                            // connector exe is not yet installed.
                            if (exeFinfo.Exists && msiFinfo.Exists && !acExeFinfo.Exists)
                            {
                                string chk = "HulaPOS Connector";
                                // Install the msi and then wait for the process to end
                                if (!IsInstalledApp(chk) && instance.UseMsiExec)
                                {
                                    ListLogMsg("... installing connector");
                                    string connSetup = ConcatPathToFilename(aunzipped, "bralaVelSetup.msi");
                                    // Converts the path to backslashes before it is passed to
                                    // MSIEXEC.
                                    connSetup = connSetup.Replace('/', '\\');
                                    StatusMsg("Installing connector");
                                    string pkgParams;
                                    pkgParams = "/i \"" + connSetup + "\"" + quietInstallStr;
                                    MyProcesses.RunCmd("MSIEXEC.exe", pkgParams, false, 0);
                                    MyProcesses.WaitForProcessEnd("Windows Installer");
                                    StatusMsg("");
                                }
                                else
                                {
                                    MyProcesses.RunCmd(ConcatPathToFilename(aunzipped, "Setup.exe"), "", false, 0);
                                }

                                MyProcesses.WaitForProcessEnd("HulaPOS Connector");
                                WaitLoop(1000);

                            }

                            serverInstallStep = 360;
                            string acExePath = Path.Combine(appRootDir, "connector\\BralaVel.exe");
                            // The firewall path is built by concatenation, which relies on
                            // appRootDir ending in a separator.
                            if (DoesFileExist(acExePath))
                            {
                                FireWall.AddToFirewall(appRootDir + "Connector\\BralaVel.exe", "HulaConnector", isWin7);

                                ListLogMsg("... loading connector");
                                // Finds the last separator of either kind. For example,
                                // "C:\\HulaPOS\\connector\\BralaVel.exe" gives
                                // "C:\\HulaPOS\\connector\\".
                                int i = Math.Max(acExePath.LastIndexOf('/'), acExePath.LastIndexOf('\\'));

                                string dir = acExePath.Substring(0, i + 1);
                                string curDir = Directory.GetCurrentDirectory();
                                // The connector is launched with -fromSetup from inside its own
                                // folder. The caller's working directory is restored right after
                                // the launch.
                                Directory.SetCurrentDirectory(dir);

                                MyProcesses.RunCmd(acExePath, "-fromSetup", false, 0);
                                Directory.SetCurrentDirectory(curDir);
                            }
                            else
                            {
                                ListLogMsg(" bralavel setup failed");
                                MessageBox.Show("Setup failed");
                                setupFailed = true;
                            }
                        }

                        serverInstallStep = 375;
                        ListLogMsg("...  clean up temp files");
                        WaitLoop(1000);
                    }
                }

                string defPassword = null;

                SetProgress(26);


                serverInstallStep = 380;

                serverInstallStep = 480;
                if (isTestDllMode)
                {
                }
                else if (setupFailed)
                {
                } else
                {
                    string oldPass = null;
                    string newSqlPass;

                    // The ALTER USER statement runs with the default root password as the login,
                    // not the password checked earlier.
                    defPassword = defaPostgresRootPass;

                    LogXstep("*** Checking PGSQL Password ***", serverInstallStep);
                    StatusMsg("Checking database access");
                    newSqlPass = GaltenixRegKey.GenerateSqlPass();
                    oldPass = "";
                    // Tries at most twice. Each attempt sets the generated password, waits 1.2 s,
                    // and tests a login with it. oldPass stays empty unless a login succeeds.
                    // Doubling single quotes keeps the generated text inside one SQL string
                    // literal.
                    for (int i = 0; i < 2; i++)
                    {
                        logger.Debug("Setting Postgres pass" + (i + 1));
                        String sqlcmd = "alter user " + szRootUser + " with password '" + newSqlPass.Replace("'", "''") + "'";

                        string sqlRet = RunPGSqlCmd(mysqlExePath, szRootUser, defPassword, sqlcmd, null);

                        WaitLoop(1200);
                        if (testPGSqlRootPass(newSqlPass))
                        {
                            oldPass = newSqlPass;
                            logger.Debug(" --- password change successful");
                            break;
                        }
                    }
                    if (oldPass.Length < 1)
                    {
                        msg = "Failed to set new PGSQL root password";
                        MyMessages.LogMsg(msg);
                        MessageBox.Show(msg);
                        setupFailed = true;
                    }

                    if (!setupFailed)
                    {
                        // Stores the new root password as the current one. oldPass is then re-read
                        // through GetMySqlPass and used as the login for the POS user query below.
                        ResetTheSqlPassToRegPass(newSqlPass);
                        oldPass = GetMySqlPass();

                        iniFile.IniWriteValue("[x]", "y", newSqlPass);
                        iniFile.WriteIni(iniFname, true);
                        logger.Debug("Changed root password successfully");


                    }

                    serverInstallStep = 485;
                    if (!setupFailed)
                    {
                        StatusMsg("Checking POS user");
                        LogXstep("*** PosUser Password ***",serverInstallStep);
                        string posUserNewPass = GaltenixRegKey.GeneratePosDbPass();

                        bool addPosDbUser = false;

                        // An existing POS database user is reported by its name in the query
                        // output. addPosDbUser is true when the user already exists: its password
                        // is then changed. When the user is absent, creating it is left for later.
                        string isql_str = "select usename from pg_shadow where usename='" + szPOSDBName.Replace("'", "''") + "'";
                        string results = RunPGSqlCmd(mysqlExePath, szRootUser, oldPass, isql_str, null);
                        if (results.IndexOf(szPOSDBName) > 0)
                        {
                            // posdbuser already defined
                            addPosDbUser = true;
                        } else if (MyProcesses.RunCmdError.IndexOf("authentication failed") > 0)
                        {
                            msg = "Cannot check for posdb user";
                            MyMessages.ErrMsg(msg);
                            setupFailed = true;
                        }
                        else
                        {
                            addPosDbUser = false;
                        }

                        if (!setupFailed)
                        {
                            if (addPosDbUser)
                            {
                                String sqlcmd;
                                sqlcmd = "alter user " + szPOSDBUser + " with password '" + posUserNewPass.Replace("'", "''") + "'";

                                // Logs in as root with the new root password, waits 0.8 s, and
                                // then confirms the change with a login as the POS user.
                                string sqlRet = RunPGSqlCmd(sqlExe, szRootUser, newSqlPass, sqlcmd, null);

                                WaitLoop(800);

                                if (testPGSqlPosDbPass(posUserNewPass))
                                {
                                }
                                else
                                {
                                    msg = "Cannot set password for posdb user";
                                    MyMessages.ErrMsg(msg);
                                    setupFailed = true;
                                }
                            }
                            else
                            {
                                MyMessages.LogMsg("POSDB user will be created later");
                            }
                        }



                    } 
                }



                SetProgress(30);

                serverInstallStep = 500;

                serverInstallStep = 505;
                LogXstep("Downloading templates", serverInstallStep);

                // Test mode marks the run as failed on purpose, so that every later stage is
                // skipped. The final message branch is then skipped as well.
                if (isTestDllMode)
                {
                    setupFailed = true;
                    MessageBox.Show("Test mode - bypassing rest of setup");
                } else if (!setupFailed)
                {
                    int _templateSelected;
                    if (indexRestType > -1)
                        _templateSelected = indexRestType;
                    else if (!cbAdvanced.Checked)
                        _templateSelected = cmbRestType2.SelectedIndex;
                    else _templateSelected = cmbRestType.SelectedIndex;

                    // With no template selected, Yes falls back to template 0 and No fails the
                    // install. The name is then looked up in templateNamesOrig by the same index.
                    if (_templateSelected < 0)
                    {
                        DialogResult dr = MessageBox.Show("Error.  Template not selected.  Use default?", "", MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                            _templateSelected = 0;
                        else
                            setupFailed = true;
                    }
                    string template_name = setupFailed ? "" : templateNamesOrig[_templateSelected];

                    // download the db template
                    int ret = -1;
                    if (!setupFailed)
                    {
                        logger.Debug("... getting " + template_name);
                        int _templateStep;
                        ret = DownloadTemplate(template_name, out _templateStep);
                    }
                    
                    // DownloadTemplate reports success with 0. When an earlier stage had already
                    // failed, ret is still -1, so this branch also runs for that case.
                    if (ret != 0)
                    {
                        LogXstep("Download templated has failed",serverInstallStep);
                        setupFailed = true;
                    }
                    else
                    {
                        serverInstallStep = 550;
                        string tempOut = outPath + AddSlash(unzippedDir + "/Template");
                        if (!Directory.Exists(tempOut))
                            Directory.CreateDirectory(tempOut);

                        // Unpacked template folders end up under the data root.
                        string storeDir = AddSlash(Paths.DataRootDir);

                        int total = templateFiles.GetLength(0);
                        int i;
                        // unzip the db template
                        for (i = 0; i < total; i++)
                        {
                            // An entry with an empty zip name ends the list, so later slots in
                            // templateFiles are ignored.
                            if (templateFiles[i].zipfilename.Length < 1)
                            {
                                break;
                            }
                            String zipfile = templateFiles[i].zipfilename;
                            string dirpath = outPath;
                            string storedDir = templateFiles[i].copydirname;
                            LogXstep(" >>unzipping " + zipfile, serverInstallStep);

                            // Lets the form repaint between archives, because this work runs on
                            // the UI thread.
                            Application.DoEvents();
                            if (!UnzipMove(zipfile, dirpath, tempOut, storedDir, storeDir))
                            {
                                setupFailed = true;
                                break;
                            }
                        }
                    }

                }

                serverInstallStep = 600;
                LogXstep("After template download", serverInstallStep);

                bool skipGlobalSetup = false;


                serverInstallStep = 610;
                if (!setupFailed)
                {
                    // install database schema from the cloud and install the sql db
                    string globalDbPath = ConcatPaths(appRootDir, "globalDbSetup");
                    // The global database setup package is downloaded only when its folder does
                    // not exist yet.
                    if (!Directory.Exists(globalDbPath))
                    {
                        ZipWinSetup globalSqlZip = new ZipWinSetup("globalDbSetup.zip");
                        if (!globalSqlZip.downLoad())
                        {
                            setupFailed = true;
                        }
                        else
                        {
                            string resultFname = "Hibernate.cfg.xml";
                            string dirpath = appRootDir + "globalDbSetup/";
                            string zipfile = globalSqlZip.zipFilename;
                            string zipfilepath = outPath + zipfile;

                            if (!Directory.Exists(dirpath))
                                Directory.CreateDirectory(dirpath);

                            serverInstallStep = 620;
                            // when we develop building connection strings, don't overwrite our debug info
                            FileInfo outFinfo = new FileInfo(zipfilepath);
                            FileInfo hiberFinfo = new FileInfo(dirpath + resultFname);
                            // Extracts only when Hibernate.cfg.xml is not already there and the
                            // downloaded zip exists, so an existing config file is kept.
                            if (!hiberFinfo.Exists && (outFinfo.Exists))
                            {
                                if (!DoExtract(zipfilepath, dirpath, ""))
                                {
                                    setupFailed = true;
                                }
                            }
                        }
                    }
                }

                SetProgress(40);

                serverInstallStep = 630;
                if (!setupFailed && !skipGlobalSetup)
                {
                    LogXstep("*** Downloading Schema", serverInstallStep);
                    StatusMsg("Downloading data...");
                    Application.DoEvents();

                    ZipWinSetup schemaMainZip = new ZipWinSetup("dbSchema.zip");

                    ZipWinSetup[] schemaZips = {
                                               schemaMainZip
                                           };

                    serverInstallStep = 640;
                    int i, total = schemaZips.GetLength(0);
                    for (i = 0; i < total; i++)
                    {
                        // Assigning the result directly means that the last download decides
                        // setupFailed.
                        setupFailed = !schemaZips[i].downLoad();
                        if (setupFailed)
                        {
                            break;
                        }
                    }

                    serverInstallStep = 650;
                    LogXstep("*** Unzipping Schema",serverInstallStep);
                    Application.DoEvents();
                    string zippedSchemaName= "db50pg.sql";
                    string dirpath = outPath + unzippedDir + "/Schema";
                    string destdir = outPath;
                    string zipfile = schemaMainZip.zipFilename;
                    FileInfo schemaFinfo = new FileInfo(ConcatPathToFilename(dirpath, zippedSchemaName));
                    FileInfo schemaOutFinfo = new FileInfo(destdir + zipfile);

                    // The schema archive is extracted only when its SQL file is missing and the
                    // archive was downloaded. This archive is opened with a password.
                    if (!schemaFinfo.Exists && schemaOutFinfo.Exists)
                    {
                        serverInstallStep = 655;
                        string zipPass = "<SCHEMA_ZIP_PASSWORD>";
                        if (!DoExtract(schemaOutFinfo.FullName, schemaFinfo.DirectoryName, "", zipPass))
                        {
                            logger.Debug("Cannot unzip " + schemaOutFinfo.FullName + " " + schemaFinfo.DirectoryName);
                            setupFailed = true;
                        }
                    }

                    /////////////////////////
                    // download our employee table 1 zip, unzip, run schema install
                    //
                    ZipWinSetup employeeZip = new ZipWinSetup("employee.zip");
                    ZipWinSetup[] employeeZips = {
                                               employeeZip
                                           };
                    serverInstallStep = 660;
                    total = employeeZips.GetLength(0);
                    for (i = 0; i < total; i++)
                    {
                        if (!employeeZips[i].downLoad()) setupFailed = true;
                        if (setupFailed)
                        {
                            break;
                        }
                    }

                    serverInstallStep = 665;
                    LogXstep("*** Unzipping Schema Employee",serverInstallStep);
                    Application.DoEvents();
                    string zippedEmployeeName = "E0E1E4E5pg.sql";
                    dirpath = outPath + unzippedDir + "/Schema";
                    destdir = outPath;
                    zipfile = employeeZip.zipFilename;
                    FileInfo empFinfo = new FileInfo(ConcatPathToFilename(dirpath, zippedEmployeeName));
                    FileInfo empOutFinfo = new FileInfo(destdir + zipfile);
                    // Same rule for the employee archive, which is opened without a password.
                    if (!empFinfo.Exists && empOutFinfo.Exists)
                    {
                        serverInstallStep = 670;
                        string zipPass = "";
                        if (!DoExtract(empOutFinfo.FullName, empFinfo.DirectoryName, "", zipPass))
                        {
                            logger.Debug("Cannot unzip " + empOutFinfo.FullName + " " + empFinfo.DirectoryName);
                            setupFailed = true;
                        }
                    }


                    if (!setupFailed)
                    {
                        serverInstallStep = 700;
                        StatusMsg("Setup ..");
                        LogXstep("*** Installing Schema",serverInstallStep);

                        /////////////////////////
                        // run our setupdbschema to set up our posdb shema
                        serverInstallStep = 750;
                        string _dbPasswd = GetMySqlPass();
                        // The setup tool is given the root password and the folder of the SQL
                        // files. dbSchemaPath keeps that folder for later use, and a nonzero
                        // result means failure.
                        string parms = "-p:" + _dbPasswd + " -d:" + dirpath;
                        dbSchemaPath = dirpath;
                        if (DoSqlSetup(schemaFinfo.FullName, empFinfo.FullName, parms) != 0)
                            setupFailed = true;
                    }

                    // Deletes the unpacked SQL files and dbSchema.zip whether the schema install
                    // succeeded or not.
                    LogXstep("*** Cleaning up temp files", serverInstallStep);
                    serverInstallStep = 800;
                    new DeleteSetupFiles(dirpath, "*.sql").Delete();
                    string cleanupDir = outPath + unzippedDir + "/Schema";
                    new DeleteSetupFiles(cleanupDir, "*.sql").Delete();
                    cleanupDir = outPath + "/";
                    new DeleteSetupFiles(cleanupDir, "dbSchema.zip").Delete();
                }
                SetProgress(50);

                // Now download the exes that we have hardcoded in an array
                serverInstallStep = 850;
                if (!setupFailed)
                {
                    StatusMsg("Setup executables");

                    if (instance.QuickTest)
                        LogXstep("** ALERT! ** QUICK TEST IS ON.  Will not install all exes", serverInstallStep);

                    string HulaServerSetupFname;
                    string HulaAdminSetupFname;
                    string HulaReportSetupFname;
                    string HulaPosSetupFname;
                    string HulaDeskSetupFname;
                    string HulaPrintSetupFname;
                    string HulaCCASetupFname;
                    // MSI mode uses a separate package file for each product. Otherwise every
                    // archive contains a setup.exe.
                    if (instance.UseMsiExec)
                    {
                        HulaServerSetupFname = "HulaPOSServerSetup.msi";
                        HulaAdminSetupFname = "HulaPOSAdminSetup.msi";
                        HulaReportSetupFname = "HulaPOSReportsSetup.msi";
                        HulaPosSetupFname = "PosSetup.msi";
                        HulaDeskSetupFname = "DesktopSetup.msi";
                        HulaPrintSetupFname = "PrintServerSetup.msi";
                        HulaCCASetupFname = "CCAsetup.msi";
                    }
                    else
                    {
                        HulaServerSetupFname = HulaAdminSetupFname = HulaReportSetupFname = HulaPosSetupFname 
                            = HulaDeskSetupFname = HulaPrintSetupFname = HulaCCASetupFname = "setup.exe";
                    }

                    // Each entry ties a downloaded archive to a window title, its setup file, an
                    // exe name and a target folder under appRootDir. The last entry also carries a
                    // zip password.
                    ZipWinSetup hulaServerZip = new ZipWinSetup("hulaServer.zip", "HulaPOS Server", HulaServerSetupFname, "HulaPOSServer", ConcatPaths(appRootDir, "HulaPOSServer"));
                    ZipWinSetup hulaPosAdminZip = new ZipWinSetup("hulaPosAdmin.zip", "HulaPOS Admin", HulaAdminSetupFname, "HulaPOSAdmin", ConcatPaths(appRootDir, "HulaPOSAdmin"));
                    ZipWinSetup hulaPosReportsZip = new ZipWinSetup("hulaPosReports.zip", "HulaPOS Reports", HulaReportSetupFname, "HulaPOSReports", ConcatPaths(appRootDir, "HulaPOSReports"));
                    ZipWinSetup hulaPosZip = new ZipWinSetup("hulaPos.zip", "HulaPOS PointOfSale", HulaPosSetupFname, "HulaPOSGui", ConcatPaths(appRootDir, "HulaPOSGui"));
                    ZipWinSetup hulaDeskZip = new ZipWinSetup("desktop.zip", "Hula Desktop", HulaDeskSetupFname, "Desktop", ConcatPaths(appRootDir, "DeskTop"));
                    ZipWinSetup hulaPrintZip = new ZipWinSetup("printServer.zip", "HulaPOS Print Server", HulaPrintSetupFname, "PrintServer", ConcatPaths(appRootDir, "PrintServer"));
                    ZipWinSetup hulaCCAZip = new ZipWinSetup("hulaCca32.zip", "HulaPOS CCA Server", HulaCCASetupFname, "CCAServer", ConcatPaths(appRootDir, "CCAServer"), "<CCA_ZIP_PASSWORD>");

                    ZipWinSetup[] fileTests = {
                                               hulaServerZip,
                                               hulaPosAdminZip,
                                               hulaPosReportsZip,
                                               hulaPosZip,
                                               hulaDeskZip,
                                               hulaPrintZip,
                                               hulaCCAZip
                                           };

                    SetProgress(60);
                    serverInstallStep = 875;
                    int i, total = fileTests.GetLength(0);
                    for (i = 0; i < total; i++)
                    {
                        LogXstep("*** Downloading executables " + (i + 1), serverInstallStep);

                        // Quick test downloads only the server package, and only when the server
                        // exe is not installed yet.
                        if (instance.QuickTest)
                        {
                            if (String.Compare(fileTests[i].zipFilename, "hulaServer.zip") != 0)
                                continue;
                            if (MyIO.DoesFileExist(Path.Combine(appRootDir, "HulaPOSServer\\HulaPOSServer.exe")))
                                continue;
                        }
                        // A failed download of an optional package is ignored. Any other failure
                        // stops the downloads and the install.
                        bool downloadFailed = !fileTests[i].downLoad();
                        if (downloadFailed)
                        {
                            // optional packages may fail without stopping the install
                            if (String.Compare(fileTests[i].zipFilename.ToUpper(), "HULACCA32.ZIP") == 0
                                || String.Compare(fileTests[i].zipFilename.ToUpper(), "HULACCA64.ZIP") == 0
                                || String.Compare(fileTests[i].zipFilename.ToUpper(), "HULAGIFT.ZIP") == 0)
                            {
                            } else {
                                setupFailed = true;
                                break;
                            }
                        }
                    }


                    SetProgress(70);

                    serverInstallStep = 900;
                    // unzip and install
                    if (!setupFailed)
                    {
                        // The loop stops at the first failed package. With 7 packages, total / 2
                        // is 3, so progress moves to 74 when the fourth package starts.
                        for (i = 0; i < total && !setupFailed; i++)
                        {
                            if (i == (total / 2))
                                SetProgress(74);

                            // In quick test, packages whose upper-cased exe name contains one of
                            // these markers are skipped, and a message is shown for each one.
                            // ADMIN and REPORTS must appear after index 0 to match, while the
                            // other markers may match at index 0.
                            if (instance.QuickTest)
                            {
                                string _s = fileTests[i].exeName.ToUpper();
                                if (_s.IndexOf("ADMIN") > 0 || _s.IndexOf("REPORTS") > 0
                                    || _s.IndexOf("DESKTOP") >= 0 || _s.IndexOf("PRINT") >= 0
                                    || _s.IndexOf("CCASETUP") >= 0 || _s.IndexOf("GSERV")>=0
                                    || _s.IndexOf("POSSETUP")>=0)
                                {
                                    string _info = "Quick test - skipping " + _s;
                                    MyMessages.LogMsg(_info);
                                    MessageBox.Show(_info);
                                    continue;
                                }
                            }
                            if (is64Bit && (fileTests[i].zipFilename.ToUpper().Equals("HULACCA64.ZIPs")))
                            {
                                // move along.  Not setup in a64
                            }
                            else
                            {
                            LogXstep("*** Installing executables " + (i + 1) + " " + fileTests[i].exeName + " " + fileTests[i].windowTitle, serverInstallStep);
                            serverInstallStep = 925;
                            string _downfolder = ConcatPaths(outPath, unzippedDir);
                            // Unzips into outPath/unzippedDir, waits 1.2 s, runs the package setup
                            // from there, and then waits a fixed 10 s for the installer.
                            setupFailed = !fileTests[i].unzip(outPath, _downfolder);
                            if (!setupFailed)
                            {
                                WaitLoop(1200);
                                setupFailed = !fileTests[i].setup(_downfolder);
                                WaitLoop(10000);

                                string _ot = fileTests[i].setupDest;
                                // When a target folder is set, a file matching *.exe must then be
                                // found there, otherwise the package counts as failed.
                                if ((setupFailed == false) && (_ot.Length > 0))
                                {
                                    string _zFname = ConcatPathToFilename(_ot, "*.exe");
                                    if (DoesFileExist(_zFname) == false)
                                    {
                                        setupFailed = true;
                                        logger.Debug("OutExe not found: " + _zFname);
                                    }
                                }
                            }
                            else
                                LogXstep(" setup failed for " + fileTests[i].exeName, serverInstallStep);

                            serverInstallStep = 975;
                            LogXstep(" Cleaning up temp files", serverInstallStep);
                            WaitLoop(500);
                            }
                        }
                    }
                }

                serverInstallStep = 920;
                if (!setupFailed)
                {
                    // Runs after all packages are installed successfully.
                    DoGetUninstaller(true);
                }


                // finish with updating the wpos.ini file with new ipAddress
                serverInstallStep = 975;
                SetProgress(80);
                if (!setupFailed)
                {
                    LogXstep("*** Updating wpos.ini ***", serverInstallStep);
                    // In quick test the ini updates are skipped without failing the install.
                    if (!ServerSetup.getInstance().QuickTest)
                    {
                        if (!UpdateWposIni())
                        {
                            setupFailed = true;
                        }
                    }
                }


                // update the termmap
                serverInstallStep = 980;
                SetProgress(82);
                if (!setupFailed)
                {
                    LogXstep("*** Updating termmap.ini ***", serverInstallStep);
                    if (!ServerSetup.getInstance().QuickTest)
                    {
                        if (!UpdateTermMapIni())
                        {
                            setupFailed = true;
                        }
                    }
                }




                serverInstallStep = 985;
                SetProgress(83);
                if (!setupFailed)
                {
                    LogXstep("*** Updating hardwaremonitorsetup.ini ***", serverInstallStep);
                    if (!ServerSetup.getInstance().QuickTest)
                    {
                        if (!UpdateHardwareMonitorSetupIni("SERVER"))
                        {
                            setupFailed = true;
                        }
                    }
                }

                // install teamviewer
                SetProgress(84);
                serverInstallStep = 990;
                if (!setupFailed && !ServerSetup.getInstance().QuickTest)
                {
                    LogXstep("Installing TV", serverInstallStep);
                    // Its result is not checked, so this step cannot set setupFailed.
                    DoInstallTeamviewHost();
                }

                SetProgress(85);
                serverInstallStep = 1000;
                if (!setupFailed)
                {
                    LogXstep("*** Downloading Version table", serverInstallStep);
                    StatusMsg("Setup version table");
                    string _fname = "version.txt";

                    // Downloads version.txt into outPath, loads it, and saves it after
                    // GetTimeStamps.
                    if (DownloadGenericAsynch(_fname, "Versions") < 0)
                        setupFailed = true;
                    else
                    {
                        IxraNor.VersionTable.VersionTable vt = new IxraNor.VersionTable.VersionTable();
                        vt.load(outPath + _fname);
                        vt.GetTimeStamps();
                        vt.save(null);
                    }
                }

                // make shortcuts
                SetProgress(90);
                serverInstallStep = 1050;
                if (!setupFailed)
                {
                    LogXstep("*** Setup Shortcuts", serverInstallStep);
                    StatusMsg("Setup shortcuts");
                    MakeShortCuts(true);
                }

                // Add exes to the firewall exemption
                SetProgress(95);
                serverInstallStep = 1200;
                if (!setupFailed)
                {
                    if (cbAdd2Firewall.Checked)
                    {
                        StatusMsg("Setup firewall exceptions");

                        LogXstep("*** Adding to firewall exceptions", serverInstallStep);
                        // Normalizes the appRootDir field itself to end with a separator. The
                        // change stays in effect after this method returns.
                        appRootDir = AddSlash(appRootDir);
                        // A firewall failure is only logged here and never fails the install. The
                        // desktop exe also gets a warning shown to the user.
                        if (!FireWall.AddToFirewall(Path.Combine(appRootDir, "HulaPOSServer\\HulaPOSServer.exe"), "HulaServer", isWin7))
                        {
                            logger.Debug("Could not add Hula POSServer to firewall");
                            WaitLoop(5);
                        }

                        if (!setupFailed && !FireWall.AddToFirewall(Path.Combine(appRootDir, "PrintServer\\PrintServer.exe"), "HulaPrint", isWin7))
                        {
                            logger.Debug("Could not add Hula PrintServer to firewall");
                            WaitLoop(5);
                        }

                        if (!setupFailed)
                        {
                            string ccaServerExe = Path.Combine(appRootDir, "CCAServer\\CCAServer.exe");
                            // The optional servers get firewall rules only when their exe was
                            // actually installed.
                            if (MyIO.DoesFileExist(ccaServerExe))
                            {
                                if (!FireWall.AddToFirewall(ccaServerExe, "HulaCCA", isWin7))
                                {
                                    logger.Debug("Could not add Hula CCAServer to firewall");
                                    WaitLoop(5);
                                }
                            }
                        }

                        if (!FireWall.AddToFirewall(Path.Combine(appRootDir, "DeskTop\\Desktop.exe"), "HulaDesk", isWin7))
                        {
                            logger.Debug("Could not add Hula DeskTop to firewall");
                            MessageBox.Show("Warning! Could not add Hula DeskTop to firewall\nPlease allow this when the o/s prompts you");
                            WaitLoop(5);
                        }

                        if (!setupFailed)
                        {
                            string serverExeG = Path.Combine(appRootDir, "GServer\\GServer.exe");
                            if (MyIO.DoesFileExist(serverExeG))
                            {
                                if (!FireWall.AddToFirewall(serverExeG, "HulaGift", isWin7))
                                {
                                    logger.Debug("Could not add Hula GiftServer to firewall");
                                    WaitLoop(5);
                                }
                            }
                        }

                    }

                }




                // Lets take snapshot of the currently logged in user after setup
                serverInstallStep = 1220;
                // Records the logged-on user in the registry after every run that gets this far,
                // including failed ones.
                string _instUser = TalroLor.UserInfo.GetLogonName();
                IxraNor.RegAccess.Put("InstallUser", _instUser);

                serverInstallStep = 1300;
                if (isTestDllMode)
                {
                } else if (setupFailed)
                {
                    MessageBox.Show("The install failed.  You can RETRY or\ncheck the logfile in\n\\HulaPOS\\TEMP directory");
                }
                else
                {
                    // Done
                    setupDone = true;
                    // Persisting SETUP/RESULT makes a later run of the installer stop at the
                    // earlier-install check near the top of this method.
                    iniFile.IniWriteBool("SETUP", "RESULT", setupDone);
                    iniFile.WriteIni(iniFname, true);
                    SetProgress(100);
                    btnContinue.Enabled = button3.Enabled = false;
                }
                LogXstep("*** FINISHED", serverInstallStep);

                // Called for both the success and the failure outcome.
                SetTabPageSuccessOrFail();
            }
            catch (Exception ex)
            {
                // The stage marker shows where the crash happened. For example, a crash inside the
                // later-system share helper reports 175. The exception is not rethrown, and the
                // finally block still runs.
                string errMsg = "DoServerInstall Crashed :" + serverInstallStep + ":" + ex.Message;
                ListLogMsg(errMsg);
                logger.Debug(errMsg, ex);
                MessageBox.Show("Crashed ");
            }
            finally
            {
                // clean up any extra files
                if (sqlExeDestDir != null)
                {
                    string cleanupDir = sqlExeDestDir;
                    new DeleteSetupFiles(cleanupDir, "*.sql", "log4net.dll", "mysql*.png", "SqlSetup.exe").Delete();
                    cleanupDir = outPath + unzippedDir + "/Schema";
                    new DeleteSetupFiles(cleanupDir, "*.sql").Delete();
                    cleanupDir = outPath + "/";
                    new DeleteSetupFiles(cleanupDir, "dbSchema.zip").Delete();
                }

                // Copies the log on every exit path, whether after success, failure, an early
                // return or a crash.
                CopyTheLog(1);

                if (!cbAdvanced2.Checked)
                {
                    button2.Text = "Done";
                    // Application.Exit returns to its caller, so the button updates after it in
                    // the advanced branch still run before the form closes.
                    Application.Exit();

                }
                else
                {
                    btnGenPrev.Text = "Done";
                    Application.Exit();
                    btnContinue.Enabled = false;
                    btnDone.Enabled = true;
                }
                // Set last, after the exit has been requested.
                nowDoesQuit = true;
            }
        }
    }
}
