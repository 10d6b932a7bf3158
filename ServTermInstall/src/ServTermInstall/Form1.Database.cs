/*
 * Drives the database phase of a Windows Forms setup wizard, along with its page navigation and
 * button handlers. Every database step runs psql.exe as a child process: RunPGSqlCmd sends single
 * statements and RunPGSqlCmdFile sends script files, both passing the password through the
 * PGPASSWORD environment variable and blanking it afterwards. The parameterless DoSqlSetup creates
 * the POS database and its user if they are missing and proves that user can log in. It then loads
 * two scripts one after the other through InstallSchema, and IsSchemaPresent confirms the result
 * by looking for a marker table. Long waits go through WaitLoop, which pumps UI messages so the
 * form keeps painting, and handlers use the shared inSetup flag to block re-entry and exits while
 * work is running.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Management;

using TalroLor;
using BralaVel;
using ICSharpCode.SharpZipLib.Zip;

using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace ServTermInstall
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs one SQL statement or psql meta-command against localhost and returns the captured
        /// output. It returns an empty string when psql.exe is not at exepath, or when user has one
        /// character or fewer. Once the executable is found, the static doesPGSQLExist caches that,
        /// so later calls skip the file test. Example: user "u", cmd "select 1", dbname "d" builds
        /// -h localhost -U u -w -c "select 1;" d.
        /// </summary>
        public static string RunPGSqlCmd(string exepath, string user, string password, string cmd, string dbname)
        {
            string result = null;

            if (!doesPGSQLExist)
            {
                if (MyIO.DoesFileExist(exepath)) // psql.exe
                    doesPGSQLExist = true;
                else return "";
            }

            if (user.Length > 1)  // allow no username to not do password setup before schema
            {
                // Single statements get a 2.5 second limit passed to RunCmd; the script runner
                // uses five minutes instead.
                int millisecs = 2500;

                // The -w flag tells psql never to prompt, so the password has to come from
                // PGPASSWORD. It is set just for this child process and blanked as soon as RunCmd
                // returns.
                Environment.SetEnvironmentVariable("PGPASSWORD", password);

                StringBuilder sb = new StringBuilder(200);
                sb.Append("-h localhost -U ");
                sb.Append(user);
                sb.Append(" -w -c \"");
                sb.Append(cmd);

                // cmd must be non-empty at this point, because its first character is read; an
                // empty string throws here.
                if (cmd[0]!='\\') sb.Append(";"); // allow meta-cmds such as \connect or \list
                sb.Append("\" ");
                // The database name follows the quoted command as psql's positional argument; when
                // it is null or empty, no database is named.
                if (!string.IsNullOrEmpty(dbname)) sb.Append(dbname);

                string cmdLine = sb.ToString();

                bool hide = true;
                bool noMsgOnTimeout = false;
                bool noLogParms = true;
                result = MyProcesses.RunCmd(exepath, cmdLine, hide, millisecs, noMsgOnTimeout, noLogParms, 0);
                Environment.SetEnvironmentVariable("PGPASSWORD", "");

                string logmsg;
                // Masks the text from the word "password" onward before logging. Substring(0, cpos
                // + 4) keeps "pass" and then appends "...". Example: "alter user u with password
                // 'x'" is logged as "alter user u with pass...". The lowercased copy is used only
                // to find the position, so the logged text keeps its original case.
                int cpos = cmd.ToLower().IndexOf("password");
                if (cpos < 0) logmsg = cmd; else logmsg = cmd.Substring(0, cpos + 4) + "...";
                logger.Debug("+++" + logmsg);
            }
            else result = "";

            return result;
        }

        /// <summary>
        /// Runs a whole SQL script through psql -f. Query output goes to out.$ and the session log
        /// (-L) to err.$, both in the temp folder under appRootDir. Returns RunCmd's result, or
        /// null when user has one character or fewer.
        /// </summary>
        public static string RunPGSqlCmdFile(string exepath, string user, string password, string infile, string dbname)
        {
            string result = null;

            FileInfo fi = new FileInfo(infile);
            // A missing file is logged and shown, but execution continues, so psql still runs and
            // reports its own error.
            if (!fi.Exists)
            {
                string msg = "File does not exist:" + infile;
                logger.Debug(msg);
                MessageBox.Show(msg);
            }

            if (user.Length > 1)  // allow no username to not do password setup before schema
            {
                // Schema scripts can take minutes, which is why this limit is far longer than the
                // one for single statements.
                int millisecs = 300000; // 5 minutes!

                Environment.SetEnvironmentVariable("PGPASSWORD", password);

                StringBuilder sb = new StringBuilder(300);
                sb.Append("-h localhost -U ");
                sb.Append(user);
                sb.Append(" -w ");

                sb.Append(" -f \"");
                sb.Append(infile);
                sb.Append("\"");

                string dataPath = Path.Combine(Form1.appRootDir, "temp");
                sb.Append(" -o \"");
                sb.Append(Path.Combine(dataPath, "out.$"));
                sb.Append("\" -L \"");
                sb.Append(Path.Combine(dataPath, "err.$"));
                sb.Append("\"");

                if (!string.IsNullOrEmpty(dbname))
                {
                    sb.Append(" ");
                    sb.Append(dbname);
                }

                string cmdLine = sb.ToString();

                bool hide = true;
                result = MyProcesses.RunCmd(exepath, cmdLine, hide, millisecs, false, true, 0);

                Environment.SetEnvironmentVariable("PGPASSWORD", "");

                // RunCmdError holds the last run's error text and is only logged here; callers
                // decide success by querying the database afterwards.
                if (!string.IsNullOrEmpty(MyProcesses.RunCmdError))
                    logger.Debug("ERROR!:" + MyProcesses.RunCmdError);
            }

            return result;
        }

        /// <summary>
        /// Runs the full setup, then confirms that at least one table exists in the public schema
        /// of the POS database. Returns 0 on success. Returns -1 when setup fails, when the count
        /// is zero or cannot be found, or when an exception is caught and reported.
        /// </summary>
        public int DoSqlSetup(string destName, string destNameEmp, string sqlSetupParmStr)
        {
            int retv = -1;

            try
            {
                if (!DoSqlSetup()) return retv;

                bool schemaexists;
                // psql prints a "count" header, a dashed line and then the number, so scanning
                // from just after "count" to the first digit reads the value. Example: " count
                // \n-------\n    112\n" yields 112, so the schema exists.
                string sres = "select count(*) from information_schema.tables where table_schema='public';";
                string countOut = RunPGSqlCmd(mysqlExePath, szRootUser, GetMySqlPass(),
                    sres, szPOSDBName);

                // find if the schema already exists
                int cpos = countOut.IndexOf("count");
                // When "count" is not found past the first character, or nothing follows it, the
                // schema is treated as absent.
                if (cpos > 0 && countOut.Length > cpos + 5)
                {
                    schemaexists = false;
                    int blen = countOut.Length;
                    cpos += 5;
                    for (; cpos < blen; cpos++)
                    {
                        char c1 = countOut[cpos];
                        if (c1 >= '0' && c1 <= '9')
                        {
                            schemaexists = CUtils.atoi(countOut, cpos) > 0;
                            break;
                        }
                    }
                }
                else schemaexists = false;

                if (!schemaexists)
                {
                    // setupFailed is set only when the table count is missing or zero; an
                    // exception leaves it unchanged.
                    setupFailed = true;
                    MessageBox.Show("SQL schema install failed");
                }
                else retv = 0;
            }
            catch (Exception ex)
            {
                MyMessages.LogMsg("DoSqlSetup crashed:" + ex.Message);
                MessageBox.Show("DoSqlSetup crashed");
            }

            return retv;
        }

        /// <summary>
        /// Returns the integer after the last occurrence of key, skipping whitespace, control
        /// characters and dashes so psql's underline row is passed over. Returns -1 for null or
        /// empty input and 0 when the key is absent. Example: "count\n-----\n 7" with key "count"
        /// yields 7.
        /// </summary>
        private static int GetSqlResultAsInt(string qres, string key)
        {
            if (qres == null || qres.Length < 1) return -1;

            int retval = 0, cpos;
            int blen = qres.Length;
            cpos = qres.LastIndexOf(key);
            if (cpos > -1)
            {
                cpos += key.Length;
                for (; cpos < blen; cpos++)
                {
                    char c1 = qres[cpos];
                    if (c1 <= ' ' || c1 == '-') continue;
                    retval = CUtils.atoi(qres, cpos);
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Creates the POS database and its user when they are missing, makes sure that user can
        /// log in and see the database, and loads the schema when it is absent. Returns true only
        /// when the schema marker table is present at the end; an empty password or an exception
        /// returns false.
        /// </summary>
        public bool DoSqlSetup()
        {
            bool retv = false;
            try
            {
                ListLogMsg("*** SQL Setup");
                Application.DoEvents();
                // Gives the form time to repaint so the new log line appears before the blocking
                // psql calls start.
                WaitLoop(500);

                string root = szRootUser;
                string rootpass = GetMySqlPass();
                if (isEmptyString(rootpass))
                {
                    MessageBox.Show("Invalid PGSQL password");
                    return false;
                }

                string buf = null;

                string posusername = szPOSDBUser;
                // The POS user's password comes from GeneratePosDbPass, not from the form. The
                // same value is used for create, alter and every login check below.
                string posuserpass = GaltenixRegKey.GeneratePosDbPass();

                ListLogMsg("*** checking for pos database ***");
                string sres = szShowDatabases;

                // If the stored root password is rejected, the default root password is tried
                // instead. The debug lines record which one was used without logging the value.
                if (!CheckPGSqlRootPass(rootpass))
                {
                    rootpass = defaPostgresRootPass;
                    mMySqlPassword = rootpass;
                    logger.Debug("*** (1) !");
                }
                buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, sres, null);
                if (rootpass == defaPostgresRootPass) logger.Debug("*** (2)!");

                logger.Debug("Res:" + buf + "::" + MyProcesses.RunCmdError + "::");
                // The database is created only when the listing lacks its name and the listing
                // either ran cleanly or reported an authentication failure. Any other error skips
                // creation and falls through to the login checks.
                if (buf.IndexOf(szPOSDBName) >= 0)
                    logger.Debug("Hula DB already exists");
                else
                {
                    if (String.IsNullOrEmpty(MyProcesses.RunCmdError) ||
                        MyProcesses.RunCmdError.IndexOf("authentication failed") > 0)
                    {
                        // no root password yet, create pos db so restaurant runs
                        WaitLoop(500);
                        sres = "create database " + szPOSDBName + ";";
                        StatusMsg("*** Creating database - please wait");
                        buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, sres, null);
                        logger.Debug("Create database res:" + buf + ":" + MyProcesses.RunCmdError);

                        // Creation is polled up to four times, 30 seconds apart, so the wait can
                        // reach two minutes. Example: if the name appears on the second poll, the
                        // loop breaks after 60 seconds. If it is still missing on the fourth poll,
                        // the method returns false.
                        int retryCount = 4, nc = 0;
                        for (; nc < retryCount; nc++)
                        {
                            WaitLoop(30000);
                            buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, szShowDatabases, null);
                            if (buf.IndexOf(szPOSDBName) < 0)
                            {
                                if (nc + 1 < retryCount) logger.Debug("Create database not yet finished?  waiting some more...");
                                else
                                {
                                    logger.Debug("Create database failed");
                                    return false;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Creates the POS user and makes it owner of the new database in a single
                        // psql -c call. The two statements are separated by a semicolon, and
                        // RunPGSqlCmd appends the final one.
                        sres = "create user " + szPOSDBUser +
                                " with password '" + posuserpass +
                                "';alter database " + szPOSDBName +
                                " owner to " + posusername + ";";
                        buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, sres, null);
                        logger.Debug("Create user res:" + buf);
                    }
                }

                // Logs in as the POS user itself; a listing that contains the database name is
                // taken as proof that the user exists and its password works.
                buf = RunPGSqlCmd(mysqlExePath, posusername, posuserpass,
                    szShowDatabases, szPOSDBName);
                if (buf.IndexOf(szPOSDBName) > 0)
                {
                    // ok
                }
                else
                {
                    // If that login fails, the create-and-own statement is run again as root. When
                    // the user already exists, the error is only logged, and the next step resets
                    // the password.
                    sres = "create user " + szPOSDBUser +
                        " with password '" + posuserpass +
                        "';alter database " + szPOSDBName +
                        " owner to " + posusername + ";";
                    buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, sres, null);

                    string cerr = MyProcesses.RunCmdError;
                    if (String.IsNullOrEmpty(cerr)) cerr = "";
                    logger.Debug("Create user res(2):" + buf + ":err:" + cerr);

                    buf = RunPGSqlCmd(mysqlExePath, posusername, posuserpass,
                        szShowDatabases, szPOSDBName);
                    if (buf.IndexOf(szPOSDBName) > 0)
                    {
                        // ok
                    }
                    else
                    {
                        // IsPGSqlCmdErr fills cerr with the last error text for the log; its
                        // return value is not used here.
                        IsPGSqlCmdErr(out cerr);
                        logger.Debug("WARNING! posuser: Cannot access pos database:" + cerr);

                        // try to update user
                        sres = "alter user " + szPOSDBUser +
                                " with password '" + posuserpass + "'";
                        buf = RunPGSqlCmd(mysqlExePath, szRootUser, rootpass, sres, null);
                        IsPGSqlCmdErr(out cerr);
                        logger.Debug("Alter pos password:" + buf + ":err:" + cerr);

                        // check again
                        buf = RunPGSqlCmd(mysqlExePath, posusername, posuserpass, szShowDatabases, szPOSDBName);
                        // A third failed login ends setup with a message and false.
                        if (buf.IndexOf(szPOSDBName) <= 0)
                        {
                            IsPGSqlCmdErr(out cerr);
                            logger.Debug("ERROR!!! posuser: Still cannot access pos database:" + cerr);
                            MessageBox.Show("Cannot access pos database");
                            return false;
                        }
                    }
                }

                bool doUpdate = false;
                string schemaName = szPOSDBName;
                // Schema presence is decided by the t2_num_seq table. When it is missing, both
                // scripts run: the main schema first, then the script whose name makes
                // InstallSchema treat it as an employee load.
                if (!IsSchemaPresent(mysqlExePath, root, rootpass, schemaName))
                {
                    ListLogMsg("Do not touch, installing schema.  This can take up to 5 minutes");
                    InstallSchema(mysqlExePath, root, rootpass,
                        Path.Combine(this.dbSchemaPath, "db50pg.sql"), schemaName, doUpdate);

                    // not sure why, but having this 2 different scripts run at the same time can trigger a XLOG conflict
                    // where when running sql queries from hulapos, the result extra line of text like:
                    //  ERROR:  could not open file "pg_xlog/000000010000000000000008" (log file 0, segment 8): No such file or directory
                    // or
                    // ERROR:  invalid resource manager ID XXX at YYY
                    // do it sequentially to avoid this

                    WaitLoop(500);  // not sure if this is needed, but no harm trying

                    // for today's tax exempt search, need to also upgrade to db52 via e0e1 plus new ones (2010/7/30)
                    InstallSchema(mysqlExePath, root, rootpass,
                        Path.Combine(this.dbSchemaPath, "e0e1e4e5pg.sql"), schemaName, doUpdate);

                    // Rechecks after both scripts have run; InstallSchema's return codes are
                    // ignored, so this check alone decides success.
                    if (!IsSchemaPresent(mysqlExePath, root, rootpass, schemaName))
                    {
                        string msg = "Schema update failed";
                        logger.Debug(msg);
                        MessageBox.Show(msg);
                        return false;
                    }

                    retv = true;
                }
                else
                {
                    retv = true;
                }

                // Runs on both branches, once the schema is known to be present; the pause
                // afterwards keeps "DONE" visible.
                DoHidePostgresUser();
                ListLogMsg("*** DONE");
                Application.DoEvents();
                WaitLoop(4500);
            }
            catch (Exception ex)
            {
                logger.Debug("CRASH:" + ex.Message);
            }

            return retv;
        }

        /// <summary>
        /// Sends percentage text to the right label for the current screen. On tab 8 (server
        /// install) it goes into the status line; otherwise it goes to the simple or advanced
        /// page's label, depending on cbAdvanced2.
        /// </summary>
        public void SetPercentDone(string pctstr)
        {
            if (tabControl1.SelectedIndex == 8) // new server install
            {
                lbStatusMsg.Text = "Schema install (" + pctstr + ")";
            }
            else
                if (!cbAdvanced2.Checked) lbPercent2.Text = pctstr; else lbPercent.Text = pctstr;
        }

        /// <summary>
        /// Looks for the marker table t2_num_seq in the POS database. The output is upper-cased
        /// before searching, so the case psql prints it in does not matter. Null or empty output
        /// returns false; this includes a missing psql.exe or a one-character user.
        /// </summary>
        public bool IsSchemaPresent(string binpath, string user, string pass, string schemaName)
        {
            bool isSqlPresent = false;

            string cmd = "select table_name from information_schema.tables where table_name like 't2_num_seq';";
            string sql = RunPGSqlCmd(binpath, user, pass, cmd, szPOSDBName);
            logger.Debug("IsSchemaPresent:" + sql);

            if (!isEmptyString(sql))
                if (sql.ToUpper().IndexOf("T2_NUM_SEQ") > 0)
                    isSqlPresent = true;

            return isSqlPresent;
        }

        /// <summary>
        /// Loads one SQL script into the POS database and returns 0 on success, -1 otherwise. A
        /// path containing "e0e1e4e5" (any case) after its first character is an employee load.
        /// Employee loads skip the overwrite prompt and count as successful once psql returns.
        /// Other scripts succeed only when IsSchemaPresent passes afterwards.
        /// </summary>
        public int InstallSchema(string binpath, string user, string pass,
            string schemaPath, string schemaName, bool updateMode)
        {
            int succ = -1;
            bool doingEmps = schemaPath.ToLower().IndexOf("e0e1e4e5") > 0;

            try
            {
                ListLogMsg("Checking for schema");
                Application.DoEvents();

                // For a schema script, an existing schema triggers a prompt; answering No returns
                // -1 without touching the database.
                if (!doingEmps && IsSchemaPresent(binpath, user, pass, schemaName))
                {
                    DialogResult dr = MessageBox.Show(
                        string.Format("Schema {0} already exists.\nIf you continue, this will wipe out existing data\nContinue?",
                        schemaName), "WARNING", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.No) return succ;
                }

                if (!File.Exists(schemaPath))
                {
                    MessageBox.Show("The schema cannot be found", schemaPath);
                    return succ;
                }

                string logmsg;
                if (doingEmps)
                {
                    logmsg = "*** Loading employees";
                }
                else
                {
                    logmsg = "*** Loading schema, this may take up to 5 minutes";
                }
                StatusMsg(logmsg);
                ListLogMsg(logmsg);

                FileInfo fi = new FileInfo(schemaPath);

                // Runs psql from mysqlExePath against szPOSDBName; schemaName is used here only in
                // messages and the overwrite prompt.
                RunPGSqlCmdFile(mysqlExePath, user, pass, schemaPath, szPOSDBName);

                ListLogMsg("*** Checking results");
                StatusMsg("*** Checking results");

                if (doingEmps)
                {
                    succ = 0;
                    logmsg = "Employee table upload success";
                }
                else
                {
                    if (IsSchemaPresent(binpath, user, pass, schemaName)) succ = 0;
                    logmsg = "Schema upload (" + schemaName + ") ";
                    if (succ != 0) logmsg += "failed"; else logmsg += "success";
                }

                string resmsg1;
                if (doingEmps) resmsg1 = "Employee upload:"; else resmsg1 = "DB upload:";
                StatusMsg(resmsg1 + (succ == 0 ? "success" : "failed"));

                ListLogMsg(logmsg);
                logger.Debug(logmsg);

                // Clears both percent labels, whichever page is showing.
                lbPercent.Text = lbPercent2.Text = "";
            }
            catch (Exception ex)
            {
                string sm;
                if (doingEmps) sm = "An exception ocurred installing the employee tables";
                else sm = "An exception occurred installing the schema " + schemaPath;
                MessageBox.Show(sm);
                logger.Debug(sm, ex);
            }

            // Reached after success, failure or an exception; the early returns above skip it.
            Cursor.Current = Cursors.Default;
            return succ;

        }


        /// <summary>
        /// Waits about delay milliseconds in 100 ms steps, pumping the message queue each step so
        /// the form keeps painting and handling input. Example: 500 runs five steps; 150 runs two
        /// steps (200 ms) because the loop rounds up to the next multiple of 100; zero or a
        /// negative value returns at once.
        /// </summary>
        public void WaitLoop(int delay)
        {
            int csecs = 0;
            int inc = 100;
            for (csecs = 0; csecs < delay; csecs += inc)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(inc);
            }
        }

        /// <summary>
        /// Owner-draw helpers for tab headers. The shorter overloads fill in system control colors,
        /// and all of them forward to the five-argument version.
        /// </summary>
        public static void DrawTabText(TabControl tabControl, DrawItemEventArgs e, string caption)
        {
            Color backColor = SystemColors.Control;
            Color foreColor = SystemColors.ControlText;

            DrawTabText(tabControl, e, backColor, foreColor, caption);
        }

        public static void DrawTabText(TabControl tabControl, DrawItemEventArgs e, Color foreColor, string caption)
        {
            Color backColor = SystemColors.Control;

            DrawTabText(tabControl, e, backColor, foreColor, caption);
        }

        /// <summary>
        /// Fills the header with backColor unless that is Transparent, then draws caption centered
        /// in the header. The selected tab is drawn with a font derived from the event's font.
        /// </summary>
        public static void DrawTabText(TabControl tabControl, DrawItemEventArgs e, Color backColor, Color foreColor, string caption)
        {
            Font tFont;
            Brush frgrd = new SolidBrush(foreColor);
            Rectangle headerBounds = e.Bounds;
            Brush bckgrd = new SolidBrush(backColor);
            string pageText = tabControl.TabPages[e.Index].Text;
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;

            if (backColor == Color.Transparent)
            {
            }
            else
            {
                e.Graphics.FillRectangle(bckgrd, headerBounds);
            }
            // Moving the top down 3 pixels and shrinking the height by 3 keeps the text off the
            // top edge while the bottom stays in place.
            headerBounds = new Rectangle(headerBounds.X, headerBounds.Y
                + 3, headerBounds.Width, headerBounds.Height - 3);

            if (e.Index == tabControl.SelectedIndex)
            {
                using (Font italic = new Font(e.Font, FontStyle.Italic))
                    tFont = new Font(italic, FontStyle.Bold);
            }
            else
            {
                tFont = e.Font;
            }

            e.Graphics.DrawString(caption, tFont, frgrd, headerBounds, drawFormat);


            if (e.Index == tabControl.SelectedIndex)
            {
                tFont.Dispose();
                drawFormat.Dispose();
                bckgrd.Dispose();
                frgrd.Dispose();
            }
            else
            {
                drawFormat.Dispose();
                bckgrd.Dispose();
                frgrd.Dispose();
            }
        }

        /// <summary>
        /// Exit is ignored while a download or setup is running, so the process is not ended in the
        /// middle of an install.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            if (DownLoading() || inSetup) return;

            Application.Exit();
        }

        /// <summary>
        /// Turning on advanced mode copies every simple-page field to the advanced page and shows
        /// tab 1. The fields copied are names, ids, location, restaurant type, and the passwords
        /// with their masking. doingInit blocks this while the form is loading its values.
        /// </summary>
        private void cbAdvanced_CheckedChanged(object sender, EventArgs e)
        {
            if (doingInit) return; // don't do when initializing

            bool advOn = cbAdvanced.Checked;
            if (advOn)
            {
                cbAdvanced2.Checked = true;
                SelectTabPage(1);
                tbT1Name.Text = tbT1Name2.Text;
                tbGaltenixId.Text = tbGaltenixId2.Text;
                tbGaltenixKey.Text = tbGaltenixKey2.Text;
                tbLocn.Text = tbLocn2.Text;
                cmbRestType.SelectedIndex = cmbRestType2.SelectedIndex;
                tbMySqlPassword.Text = tbMySqlPassword2.Text;
                tbPosUserPassword.PasswordChar = tbPosUserPassword2.PasswordChar;
                tbPosUserPassword.Text = tbPosUserPassword2.Text;
                tbRetypedPassword.PasswordChar = tbRetypedPassword2.PasswordChar;
                tbRetypedPassword.Text = tbRetypedPassword2.Text;
                cbShowPasswords.Checked = cbShowPasswords2.Checked;
            }
            else
            {
                cbAdvanced2.Checked = false;
            }
        }
        private void button2_Click(object sender, EventArgs e)
        {
            if (DownLoading() || inSetup) return;

            Application.Exit();
        }

        /// <summary>
        /// The reverse copy: when cbAdvanced2 is cleared, values flow from the advanced page back
        /// to the simple page, and tab 0 is shown.
        /// </summary>
        private void cbSimpleSetup_CheckedChanged(object sender, EventArgs e)
        {
            if (doingInit) return; // don't do when initializing

            bool advOff = !cbAdvanced2.Checked;
            if (advOff)
            {
                cbAdvanced.Checked = false;
                SelectTabPage(0);
                tbT1Name2.Text = tbT1Name.Text;
                tbGaltenixId2.Text = tbGaltenixId.Text;
                tbGaltenixKey2.Text = tbGaltenixKey.Text;
                tbLocn2.Text = tbLocn.Text;
                cmbRestType2.SelectedIndex = cmbRestType.SelectedIndex;
                tbMySqlPassword2.Text = tbMySqlPassword.Text;
                tbPosUserPassword2.PasswordChar = tbPosUserPassword.PasswordChar;
                tbPosUserPassword2.Text = tbPosUserPassword.Text;
                tbRetypedPassword2.PasswordChar = tbRetypedPassword.PasswordChar;
                tbRetypedPassword2.Text = tbRetypedPassword.Text;
                cbShowPasswords2.Checked = cbShowPasswords.Checked;
            }
            else
            {
                cbAdvanced.Checked = true;
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Showing passwords unmasks the POS password boxes. The database password stays masked
        /// with '?' when it came from the registry, so a stored value is not revealed here.
        /// </summary>
        private void cbShowPasswords2_CheckedChanged(object sender, EventArgs e)
        {
            if (cbShowPasswords2.Checked)
            {
                if (!mySqlPassIsFromReg())
                    tbMySqlPassword2.PasswordChar = tbMySqlPassword.PasswordChar = '\0';
                else tbMySqlPassword2.PasswordChar = tbMySqlPassword.PasswordChar = '?';
                tbPosUserPassword2.PasswordChar = tbRetypedPassword2.PasswordChar =
                    tbPosUserPassword.PasswordChar = tbRetypedPassword.PasswordChar = '\0';
            }
            else
            {
                // Hiding passwords re-masks all six boxes with '*'.
                tbMySqlPassword2.PasswordChar =
                    tbPosUserPassword2.PasswordChar = tbRetypedPassword2.PasswordChar =
                    tbMySqlPassword.PasswordChar =
                    tbPosUserPassword.PasswordChar = tbRetypedPassword.PasswordChar = '*';
            }
        }

        /// <summary>
        /// Chooses which label serves as the progress bar and caches its drawing area:
        /// lbProgressBar on tab 8, otherwise lbPBar2 or lbPBar for simple or advanced mode. Must be
        /// called before SetProgress, which does nothing while progressMax is 0 or pPBar is null.
        /// The bar is inset 2 pixels at the top and bottom.
        /// </summary>
        protected void SetProgressMax(int max)
        {
            if (tabControl1.SelectedIndex == 8) // first screen of server setup
            {
                pPBar = lbProgressBar;
            }
            else
            {
                if (!cbAdvanced2.Checked) pPBar = lbPBar2; else pPBar = lbPBar;
            }
            progressRect = pPBar.DisplayRectangle;
            progressOrigin = new Point(pPBar.DisplayRectangle.Left, pPBar.DisplayRectangle.Top + 2);
            progressHt = pPBar.DisplayRectangle.Height - 4;
            progressMax = max;
        }
        /// <summary>
        /// Paints directly onto the chosen label: it clears the whole area gray, then draws a light
        /// bar proportional to v. Values of 0 or less, or above the maximum, show only the empty
        /// track.
        /// </summary>
        private void SetProgress(int v)
        {
            if (progressMax > 0 && pPBar != null)
            {
                Graphics g = pPBar.CreateGraphics();
                SolidBrush brush = new SolidBrush(Color.FromArgb(180, 180, 180));
                g.FillRectangle(brush, progressRect);
                progressVal = v;
                if (progressVal > 0 && progressVal <= progressMax)
                {
                    brush.Color = Color.FromArgb(250, 250, 250);
                    // Multiplying before dividing keeps integer precision. Example: width 200, max
                    // 50, v 10 gives 2000 / 50 = 40 pixels.
                    int barwd = progressRect.Width * v / progressMax;
                    Rectangle rect1 = new Rectangle(progressOrigin, new Size(barwd, progressHt));
                    g.FillRectangle(brush, rect1);
                }
                brush.Dispose();
                g.Dispose();
            }
        }
        /// <summary>
        /// Back goes to tab 0 in advanced mode and to tab 2 in simple mode.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (cbAdvanced2.Checked)
                SelectTabPage(0);
            else SelectTabPage(2);
        }

        /// <summary>
        /// Once nowDoesQuit is set, this button exits instead of navigating.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            if (nowDoesQuit) Application.Exit();
            else SelectTabPage(1);
        }
        private void lbSql02_2_Click(object sender, EventArgs e)
        {
            lbMySqlMirrorPage_Click(sender, e);
        }

        private void label22_Click(object sender, EventArgs e)
        {
            DoOpenGaltenixSignUpPage();
        }

        /// <summary>
        /// Clearing cbHaveServer sends the wizard down the full server setup path, starting at tab
        /// 0.
        /// </summary>
        private void btnContinue00_Click(object sender, EventArgs e)
        {
            cbHaveServer.Checked = false;
            SelectTabPage(0);
        }

        private void btnCancel00_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void cbTermAdvanced_CheckedChanged(object sender, EventArgs e)
        {
            if (cbAdvancedTerm.Checked)
            {
                tbT2Name.Visible = true;
                lbT2Name.Visible = true;
                tbT2Name.Enabled = true;
            }
            else
            {
                tbT2Name.Visible = false;
                lbT2Name.Visible = false;
                tbT2Name.Enabled = false;
            }
        }

        private void btnCancel2_Click(object sender, EventArgs e)
        {
            if (DownLoading() || inSetup) return;

            Application.Exit();
        }

        /// <summary>
        /// Once setupDone is set, this button exits. Otherwise it sets inSetup to lock out other
        /// actions and switches to the progress screen (tab 8). It then checks the repository URI,
        /// downloads the animation images and runs DoTermInstall. inSetup is cleared on every path
        /// afterwards.
        /// </summary>
        private void btnTermInstall_Click(object sender, EventArgs e)
        {
            if (setupDone)
            {
                Application.Exit();
                return;
            }

            if (DownLoading() || inSetup) return;

            inSetup = true;

            int prevtab = tabControl1.SelectedIndex;
            SelectTabPage(8);

            lbStatusMsg.Text = "";
            lbProgressBar.Text = "";
            lbFinalMessage.Text = "";

            // get images to use for setup animation
            string buri = ServerSetup.getInstance().RepoUri;
            if (!CheckURL(buri))
            {
                inSetup = false;
                MessageBox.Show("The URI is invalid:" + buri);
            }
            else if (DownloadImages() && !bExited)
            {
                logger.Debug(">>NPIC:" + ServerSetup.getInstance().picCnt +
                    " " + Form1.imageDestDir + ":" + tabControl1.SelectedIndex);
                // The picture thread is created only when images were downloaded, showing pictures
                // is enabled and an image folder is set. DoTermInstall runs either way.
                if (ServerSetup.getInstance().picCnt > 0 &&
                    ServerSetup.getInstance().showPix && !string.IsNullOrEmpty(Form1.imageDestDir))
                {
                    pixLooper = new PixLoop(pictureBox1);
                    pixThread = new Thread(new ThreadStart(pixLooper.LoopThePix));
                }

                DoTermInstall();

                if (pixThread != null)
                {
                    // Abort and Join run only for a thread that has been started; afterwards the
                    // form is taken out of topmost mode.
                    if (pixThread.ThreadState != System.Threading.ThreadState.Unstarted)
                    {
                        pixThread.Abort();
                        pixThread.Join();
                        this.TopMost = false;
                    }
                }

            }
            else
            {
                MessageBox.Show("Check your internet connection");
            }

            inSetup = false;

            // Tab 7 is the finished screen. Any other tab sends the user back to the page they
            // came from, with tab 3 mapped to tab 0.
            if (tabControl1.SelectedIndex != 7) // if not last screen, go back to previous
            {
                if (prevtab == 3) prevtab = 0;
                SelectTabPage(prevtab);
            }
        }

        /// <summary>
        /// inSetup stops a second click from starting another uninstall while the first is still
        /// running.
        /// </summary>
        private void btnContinueRU_Click(object sender, EventArgs e)
        {
            if (inSetup) return;
            inSetup = true;
            DoUninstall(false);
            inSetup = false;
        }

        private void btnCancelRU_Click(object sender, EventArgs e)
        {
            if (inSetup || DownLoading()) return;
            Application.Exit();
        }

        private void cbTermShowPass_CheckedChanged(object sender, EventArgs e)
        {
            if (cbTermShowPass.Checked)
            {
                tbHulaPosPass3.PasswordChar =
                    tbHulaPosPass4.PasswordChar = '\0';
            }
            else
            {
                tbHulaPosPass3.PasswordChar =
                    tbHulaPosPass4.PasswordChar = '*';
            }
        }

        private void label44_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Terminal path: sets cbHaveServer, shows tab 4, unmasks the password box and clears the
        /// terminal name.
        /// </summary>
        private void button6_Click_1(object sender, EventArgs e)
        {
            cbHaveServer.Checked = true;
            tbHulaPosPass3.PasswordChar = '\0';
            SelectTabPage(4);
            tbT1Name3.Text = "";
        }

        private void btnMySqlHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(ServerSetup.getInstance().MySQLPasswordHelpStr);
        }

        private void btnHulaUserHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(ServerSetup.getInstance().HulaPasswordHelpStr);
        }

        /// <summary>
        /// Asks for confirmation, then starts the Windows shutdown command with /r (restart), pumps
        /// messages for two seconds and exits. Either answer closes the wizard.
        /// </summary>
        private void btnRestartNow_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Confirm restart", "", MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                System.Diagnostics.Process.Start("ShutDown", "/r");
                WaitLoop(2000);
                Application.Exit();
            }
            else
            {
                Application.Exit();
            }
        }

        private void btnRestartLater_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void btnDone2_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Repair reuses the server path at tab 0 with repairMode set; uninstall instead sets
        /// cbHaveServer and goes to tab 6.
        /// </summary>
        private void btnRepair_Click(object sender, EventArgs e)
        {
            repairMode = true;
            cbHaveServer.Checked = false;
            SelectTabPage(0);
        }

        private void buttonUninstall2_Click(object sender, EventArgs e)
        {
            repairMode = false;
            cbHaveServer.Checked = true;
            SelectTabPage(6);
        }

        /// <summary>
        /// Checks the sender, so this one handler can serve both restaurant-type combo boxes;
        /// indexRestType takes the index of whichever box raised the event.
        /// </summary>
        private void cmbRestType2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender == cmbRestType)
                indexRestType = cmbRestType.SelectedIndex;
            else if (sender == cmbRestType2)
                indexRestType = cmbRestType2.SelectedIndex;
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Releases the components container only on explicit disposal, then lets the base form
        /// clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
