/*
 * Downloads setup files from a web repository and holds the passwords, checks and Windows settings
 * behind the install wizard's tab pages. Every download goes through DownloadFileAsynch. It checks
 * the URL with ValidateURLFile, starts an asynchronous WebClient transfer and pumps Windows
 * messages until webClient_DownloadFileCompleted clears the shared downLoading flag; that handler
 * deletes a failed or cancelled file, so callers judge success only by whether the file exists.
 * URLs and local paths are built from repoRootExe, repoRootTemplate, outPath, appRootDir and
 * instance, which must be set first. GetMySqlPass picks the PostgreSQL root password, and Windows
 * logon settings are changed by running REG, net and sc.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using log4net;

using TalroLor;
using IxraNor;
using BralaVel;
using System.Security.Principal;

using System.Net;

using System.Media;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;


using System.Drawing;
using System.Runtime.Remoting.Lifetime;
using Microsoft.Win32;

namespace ServTermInstall
{
    public partial class Form1 : Form
    {

        private string newComputerNameChangeTo = null;
        protected string shareName = "HulaPOS$";

        private bool testUninstallOnly = false;
        private bool quTrace = true;                // trace the steps of QuickUninstall
        private bool drdTrace = true;               // trace the files DelRd deletes

        /// <summary>
        /// DoRemovePostgresSql uses the same folder and service name as literal strings rather than
        /// these fields, so a change to either must be made in both places.
        /// </summary>
        private string postgresInstallPath = @"C:\PGSQL";
        private string psqlServiceName = @"postgresql-9.1";

        /// <summary>
        /// GetSetupData fills these four from whichever set of text boxes cbAdvanced selects,
        /// always trimmed.
        /// </summary>
        private string mAltaId="";
        private string mAltaKey="";
        private string mPosUserPassword="";
        private string mRetypedPassword="";
        private string mLocnStr = "";
        private string mLocnName = "";

        protected string mysqlExePath = null;
        protected string dbSchemaPath = null;
        protected string sqlExeDestDir = null;


        private bool bExited = false;           // asynch: NOTE: this var has to be global else get crash if user suddenly exits and then we try to show a messagebox .. something in autoreset?

        private bool setupDone = false;
        private bool mustQuit = false;
        private bool repairMode = false;                // if terminal get data from server, else repair server

        private string szPOSDBName = "posdb";
        private string szPOSDBUser = "posdb";
        /// <summary>
        /// Passed as the login user when GetMySqlPass probes the server, and searched for in REG
        /// output by DoHidePostgresUser.
        /// </summary>
        private string szRootUser = "postgres";

        private string szCtrlPanelName = "Hula PostgreSQL 9.1";
        private string szDATABASE = "POSTGRES";
        /// <summary>
        /// The psql list-databases meta-command; GetMySqlPass runs it only to learn whether a
        /// password is accepted, not for its output.
        /// </summary>
        private string szShowDatabases = "\\l";

        /// <summary>
        /// Fallback root password GetMySqlPass returns when no registry-derived password exists,
        /// psql is missing or the derived one fails authentication.
        /// </summary>
        private string defaPostgresRootPass = "pgadmin00";

        private int nSchemas = 0;
        private string[] templateNames = null;
        private string[] templateNamesOrig = null;

        private bool isTestDllMode = false;
        private bool testDllStatus = false;

        /// <summary>
        /// Shared with the completion handler and Form1_FormClosing; DownloadFileAsynch replaces it
        /// with a new client on every call.
        /// </summary>
        private WebClient webClient = null;
        private string currentFile = null;

        /// <summary>
        /// Set true by DownloadFileAsynch once a transfer starts and cleared only by
        /// webClient_DownloadFileCompleted, which ends the wait loop; DownLoading and
        /// Form1_FormClosing read it to detect a running transfer.
        /// </summary>
        private bool downLoading = false;
        private string downLoadingThis = "";
        private string downloadHeader = "";

        struct TemplateFile
        {
            /// <summary>
            /// Pairs a package zip name with a folder name; only zipfilename is read here, and an
            /// empty name makes DownloadTemplate stop at that entry.
            /// </summary>
            public string zipfilename;
            public string copydirname;

            public TemplateFile(string zipfile, string dir)
            {
                zipfilename = zipfile;
                copydirname = dir;
            }
        }

        /// <summary>
        /// Order here is the download order, and the array length is the total shown in
        /// DownloadTemplate's status text, e.g. "template 3 of 5" for icons.zip.
        /// </summary>
        private TemplateFile[] templateFiles =
		{		
			new TemplateFile( "price.zip", "price"),
			new TemplateFile( "system.zip",  "system"),
			new TemplateFile( "icons.zip", "icons"),
            new TemplateFile( "db.zip", "db"),
            new TemplateFile( "screen.zip", "screen")
		};

        /// <summary>
        /// Holds a source tag: "kb" is tested by mySqlPassIsFromField and "reg" by
        /// mySqlPassIsFromReg, and ResetTheSqlPassToRegPass sets "reg".
        /// </summary>
        private string sMySqlPassConfirmed = "";       // if this generates soft crash then have already validated
        private string mMySqlPassword = "";                      // use the validated pass here

        /// <summary>
        /// Empty means the registry-derived password has not yet failed; GetMySqlPass sets it to
        /// "default" once it falls back, and later calls then skip the psql probe.
        /// </summary>
        private string tempSqlPassType = "";            // could be this to show the default and test it.. just because errormessage text may change, dont do as '==' but rather IndexOf() to get difference

        private bool fromButtons = false;       // only go to tab from button, not tabcancelevent above - DONT REMOVE

        private string lastValdSvTag = "";      // want this so validate code can show the last validated valid tag

        protected PixLoop pixLooper = null;
        protected System.Threading.Thread pixThread = null;
        private bool nowDoesQuit = false;
        private string origIpAddress = "";
        private bool isOrigIpAddressStatic = false;
        private xHexdIni iniFile = new xHexdIni();
        private string iniPath = null;
        private string iniFname = null;
        private string regAltaId = "";
        private string regApiKey = "";
        private string regLocnId = "";
        private string regOldSqlRootPass = "";
        private string regAltaPassword = "";
        private bool bIsServerInstall = false;
        private bool bHasPartialInstall = false;
        private bool bInstallWasSuccessful = false;
        private bool bRepairDatabase = false;
        private int progressMax = 0;
        private int progressVal = 0;
        private int indexRestType = -1;
        private System.ComponentModel.IContainer components = null;

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public const int MAX_FREE_TERMNUM = 99;         // highest terminal number of a free license

        internal static Form1 myform = null;            // this is used to close the form from any of the dialogs
        /// <summary>
        /// Read for AutoNoOnExist and PosUserName, so it must be assigned before DownloadTemplate,
        /// DownloadGenericAsynch or DoSetAutoLogon run.
        /// </summary>
        private static ServerSetup instance = null;
        private static string appRootDir = null;        // all folder names end with a slash
        internal string outPath = null;
        private string dataRootDir = null;
        /// <summary>
        /// DownloadGenericAsynch joins this and outPath to file names by plain concatenation, so
        /// both need a trailing separator.
        /// </summary>
        private string repoRootExe = null;
        /// <summary>
        /// DownloadTemplate appends the template name (given a trailing slash by AddSlash) and then
        /// the zip name to this root.
        /// </summary>
        private string repoRootTemplate = null;
        internal static string imageDestDir = null;     // downloaded slideshow pictures
        private string unzippedDir = "unzipped";        // subfolder of outPath the packages unzip into
        internal string quietInstallStr = " /qb";       // msiexec basic UI, no questions; cleared by -showmsi
        /// <summary>
        /// Taken from the executable file's last write time on disk, formatted as year-month-day
        /// hours:minutes.
        /// </summary>
        private string szCompileDtTm = File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString("yyyy-MM-dd HH:mm");

        private bool setupFailed = false;
        private bool inSetup = false;                   // an install or uninstall is running
        private bool doingInit = true;                  // Form1_Load is still filling in the controls
        /// <summary>
        /// Guards StatusMsg against re-entry while it pumps messages on the final page; a message
        /// arriving meanwhile is dropped, not queued.
        /// </summary>
        private bool inStatusMsg = false;
        /// <summary>
        /// Set by OsVersionCheck when the OS is refused or the user lacks elevation; OsVersionCheck
        /// returns its negation.
        /// </summary>
        private bool terminateApp = false;

        /// <summary>
        /// Set only by OsVersionCheck for version 6.1, and it gates the 64-bit and administrator
        /// checks there.
        /// </summary>
        private static bool isWin7 = false;
        private bool isWinXP = false;
        private bool is64Bit = false;
        private static List<string> installedApps = null;
        /// <summary>
        /// Filled at the end of OsVersionCheck on every path, including when the app is about to
        /// terminate.
        /// </summary>
        private static bool doesPGSQLExist = false;     // psql.exe was found

        private string origComputerName = "";
        private string[] origIPAddresses = null;
        private string[] origDNSAddresses = null;
        private string networkJoinType = "";
        private string networkJoinName = "";
        private bool isJoinTypeWorkGroup = false;

        private Label pPBar = null;                     // the label the progress bar is drawn on
        private Rectangle progressRect;
        private Point progressOrigin;
        private int progressHt = 0;

        #region INITIAL
        public Form1()
        {
            InitializeComponent();
            toolStripStatusLabel1.Text = "";

            // no xp style so need next line
            tabControl1.SetColors(200, 200, 200);
            // this is used to close the form from any of the dialogs
            myform = this;
        }
        #endregion

        #region STATUS
        /// <summary>
        /// Chooses where a message goes by the current tab. On tab 8 it ignores empty text, writes
        /// lbStatusMsg and pumps messages under the inStatusMsg guard. Tab 7 discards the message.
        /// Tab 6 also copies it to label1. Every tab other than 7 and 8 writes the status strip,
        /// and Update repaints it without processing other input.
        /// </summary>
        private void StatusMsg(string msg)
        {
            if (inStatusMsg) return;

            if (tabControl1.SelectedIndex == 8)
            {// this is final page
                if (msg.Length < 1) return;

                lbStatusMsg.Text = msg;
                inStatusMsg = true;
                // Lets the label repaint during long work; other events, including another
                // StatusMsg, can run here, which is why the guard is set around it.
                Application.DoEvents();
                inStatusMsg = false;
                return;
            }
            if (tabControl1.SelectedIndex == 7)
                return;
            if (tabControl1.SelectedIndex == 6) // Repair page
                label1.Text = msg;
            toolStripStatusLabel1.Text = msg;
            statusStrip1.Update();
        }
        #endregion

        #region DOWNLOADS

        /// <summary>
        /// Returns the transfer flag and beeps as a side effect when a download is running, so a
        /// caller that refuses an action gets audible feedback.
        /// </summary>
        private bool DownLoading()
        {
            if (downLoading)
            {
                SystemSounds.Exclamation.Play();
            }
            return downLoading;

        }

        /// <summary>
        /// Any exception from fetching the response, including an HTTP error status, yields false.
        /// A malformed URI throws from Create, which sits outside the try, so the caller receives
        /// that exception.
        /// </summary>
        private bool CheckURL(string url)
        {
            WebRequest myRequest = WebRequest.Create(url);
            try
            {
                myRequest.GetResponse().Close();

            }
            catch
            {
                return false;   // some kind of error bad url

            }

            return true;
        }

        /// <summary>
        /// Returns true and sets iSize to the announced length when the server gives a non-negative
        /// Content-Length. A negative length shows a message and returns false without offering a
        /// retry. Any exception asks the user to retry and loops until a request succeeds or the
        /// user declines. iSize stays -1 on failure.
        /// </summary>
        private bool ValidateURLFile(string uriAddress, out long iSize)
        {
            bool ret = false;
            iSize = -1;
            bool badUrl = false;
            while (true)
            {
                badUrl = false;
                try
                {
                    // Create a New HttpWebRequest object.
                    HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(uriAddress);

                    // Assign the response object of HttpWebResponse to a HttpWebResponse variable.
                    HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();

                    // HttpWebResponse reports -1 when the server sends no Content-Length header,
                    // so such a response is refused here.
                    if (myResponse.ContentLength < 0)
                    {
                        string cannotd = "File cannot be downloaded";
                        logger.Debug(cannotd + ":" + uriAddress);

                        myResponse.Close();

                        MessageBox.Show(cannotd);


                    }
                    else
                    {
                        myResponse.Close();
                        ret = true;
                        iSize = myResponse.ContentLength;
                    }
                }
                catch (Exception ex)
                {
                    int i = uriAddress.IndexOf('/');
                    if (i > 0)
                        logger.Debug("Can't verify URL for ..." + uriAddress.Substring(i));
                    logger.Error("Crash in validate URL:" + ex.Message,ex);


                    badUrl = true;

                }
                if (!badUrl)
                {
                    break;
                }
                // The timeout wording appears for every exception, not only for timeouts.
                if (!MyMessages.GetYesNoPrompt("Operation has timed out.\nPlease check your internet connection\nRetry?",""))
                {
                    break;
                }
                logger.Debug("...User selected to retry operation");
            }

            return ret;
        }

        /// <summary>
        /// Blocking download that keeps the form responsive: it validates the URL, starts
        /// WebClient.DownloadFileAsync and spins on Application.DoEvents until the completion
        /// handler clears downLoading. Returns 0 when destname exists afterwards, else -1,
        /// including when validation fails. Exceptions are logged and shown in the status bar
        /// instead of thrown.
        /// </summary>
        private int DownloadFileAsynch(string uriAddress, string destname, string header)
        {
            int ret = -1;// assume 
            bool badUrl = false;
            while (true)
            {
                try
                {
                    badUrl = false;
                    // A fresh client per call, with both handlers attached before the transfer
                    // starts so no progress or completion event is missed.
                    webClient = new WebClient();
                    webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;

                    uriAddress = CUtils.FwdSlashUriString(uriAddress);
                    long iSize;
                    if (!ValidateURLFile(uriAddress, out iSize))
                       return ret;

                    var Uri = new Uri(uriAddress);

                    // The completion handler and Form1_FormClosing delete this path on failure or
                    // cancel, so it must name the file being written.
                    downLoadingThis = destname;
                    webClient.DownloadFileAsync(Uri, destname);
                    currentFile = destname;
                    // WebClient delivers its completion event through the UI thread's message
                    // queue, so the handler can only run inside the loop below, after this flag is
                    // set.
                    downLoading = true;
                    downloadHeader = "Downloading " + header;
                    StatusMsg(downloadHeader);
                    // Events, including Form1_FormClosing and the progress handler, run
                    // re-entrantly inside this loop while the caller's stack waits here.
                    while (downLoading)
                    {
                        Application.DoEvents();

                    }
                
                    if (File.Exists(destname)) ret = 0;   // the completion handler deletes a failed download
                }
                catch (Exception ex)
                {
                    bool isNotFound = false;
                    // A message containing " Not Found" is treated as a missing file on the server
                    // and reported as such; every other exception gets the generic text.
                    if(ex.Message.IndexOf(" Not Found")>0)
                    {
                        isNotFound = true;
                        logger.Debug("The file " + uriAddress + " does not exist");
                    }
                    else
                    {
                        logger.Debug( "Crashed DownloadFile " + uriAddress + " " + destname);
                    }
                    logger.Debug( "..." + ex.Message);  
                    if(isNotFound)
                        StatusMsg("Download failed:File not found");
                    else
                        StatusMsg("Download failed due to system exception");
                }
                if (badUrl)
                {
                    if (MyMessages.GetYesNoPrompt("Download error.\nRetry?",""))
                        continue;
                }
                break;
            }
            return ret;
        }      

        /// <summary>
        /// Runs on the UI thread when the transfer ends. Success only logs and clears the flag. An
        /// error that is not a cancellation shows a box unless the form is closing, logs, deletes
        /// the partial file and sets setupFailed. A cancellation also deletes the file and sets
        /// setupFailed. Each branch clears downLoading, which releases DownloadFileAsynch's loop.
        /// </summary>
        void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Returns before touching downLoading when no transfer has been set up.
            if (webClient == null || currentFile == null)
                return;
            string s;
            if (e.Error == null)
            {
                StatusMsg("Finished " + currentFile);

                logger.Debug("Finished " + currentFile);
                downLoading = false;
            }
            else if (!e.Cancelled && e.Error != null)
            {
                s = "ERROR Receiving " + currentFile + ":" + e.Error.Message;
                if (!bExited)
                    MessageBox.Show("ERROR Receiving file: " + e.Error.Message + "\n" + currentFile);
                
                ListLogMsg(s);
                downLoading = false;

                // Deleting the partial file is what makes DownloadFileAsynch's File.Exists test
                // report the failure.
                FileInfo file = new FileInfo(downLoadingThis);
                file.Delete();
                setupFailed = true;
            }
            if(e.Cancelled)
            {
                s = "Download cancelled:" + currentFile ;
                if (!bExited)
                    MessageBox.Show("Download cancelled:" + e.Error.Message);
               
               
                logger.Debug(s);
                downLoading = false;
                FileInfo file = new FileInfo(downLoadingThis);
                if(file.Exists)
                    file.Delete();
                setupFailed = true;
            }
        }

        /// <summary>
        /// Updates the status text as bytes arrive, e.g. 1,572,864 bytes shows "Downloading X:
        /// 1.50 Mb".
        /// </summary>
        void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            StatusMsg(downloadHeader + ":   " + GetHumanReadableFileSize(e.BytesReceived)); 
        }

        /// <summary>
        /// Picks the largest unit with an integer quotient of at least one, then rounds to two
        /// decimals. 1536 gives 1536/1024 = 1, so Kb: Math.Round(1.5, 2) prints "1.5 Kb". 500 gives
        /// "500 b". 3,221,225,472 gives "3.000 Gb", because the Gb format shows three places.
        /// </summary>
        private string GetHumanReadableFileSize(long fileSize)
        {
            if(fileSize/(1024*1024*1024) >0)
            {
                return string.Format("{0:0.000} Gb", Math.Round((double)fileSize / (1024 * 1024*1024), 2));
            }
            else if (fileSize / (1024 * 1024) > 0)
            {
                return string.Format("{0:0.00} Mb", Math.Round((double)fileSize / (1024 * 1024), 2));
            }
            else if(fileSize/1024>0)
            {
                return string.Format("{0} Kb", Math.Round((double)fileSize / 1024, 2));
            }
            else
                return string.Format("{0} b", fileSize);
        }


        /// <summary>
        /// Moves a directory and reports the listed failures only on the console without
        /// rethrowing; other exception types, such as UnauthorizedAccessException, reach the
        /// caller.
        /// </summary>
        public static void MoveDir(string sourcePath, string destinationPath)
        {
            try
            {
                Directory.Move(sourcePath, destinationPath);
                Console.WriteLine("The directory move is complete.");
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("Path is a null reference.");
            }
            catch (System.Security.SecurityException)
            {
                Console.WriteLine("The caller does not have the required permission.");
            }
            catch (ArgumentException)
            {
                Console.WriteLine("Path is an empty string, contains only white spaces, or contains invalid characters.");
            }
            catch (IOException)
            {
                Console.WriteLine("An attempt was made to move a directory to a different volume, or destDirName already exists.");
            }
        }

        
         /// <summary>
         /// Downloads each templateFiles zip from repoRootTemplate plus the template folder into
         /// outPath; e.g. template "basic" fetches ".../basic/price.zip" to outPath + "price.zip".
         /// cnt counts every entry handled, skipped ones included. The method returns 0 only when
         /// no download failed. An exception returns -1 with cnt at the count reached.
         /// </summary>
         private int DownloadTemplate(string template, out int cnt)
        {
            int ret = -1;// assume 
            cnt = 0;
            try
            {
                template = AddSlash(template);

                // loop on each template file & download it  all for now
                int j, m;
                int nbad = 0;
                m = templateFiles.Length;
                for (j = 0; j < m; j++)
                {
                    string fname = templateFiles[j].zipfilename;
                    // An empty name ends the loop early and leaves the remaining entries
                    // unprocessed.
                    if (fname.Length < 1)
                    {
                        break;
                    }


                    string url = repoRootTemplate + template + fname;
                    string dest = outPath + fname;

                    string s = String.Format("template {0} of {1}", j+1,m);
                bool doIt = true;
                // AutoNoOnExist keeps any existing file without asking and notes it in the list
                // box; otherwise the user is asked, and only an existing file triggers the prompt.
                if (instance.AutoNoOnExist)
                {
                    if (DoesFileExist(dest))
                    {
                        myform.listBox1.Items.Add(dest + " exists. Will not download");
                        doIt=false;
                    }
                }
                else
                {
                    // Default Yes means a file that does not exist yet is downloaded without a
                    // prompt.
                    if (MessageYesNoIfFileExists(dest,"Destination file exists.\nDownload again?", fname,System.Windows.Forms.DialogResult.Yes) != System.Windows.Forms.DialogResult.Yes)
                        doIt = false;
                }

                if(doIt)
                {
                    // A failure is counted rather than ending the loop, so later packages are
                    // still fetched.
                    if (DownloadFileAsynch(url, dest,s) < 0)
                        nbad++;
                }

                    // get next one
                    cnt++;

                }

                if (nbad == 0)
                    ret = 0;

            }
            catch (Exception e)
            {
                logger.Debug("Downloadtemplate Crash:" + e.Message);
            }


            return ret;


        }



        /// <summary>
        /// The pattern does not depend on url; every caller gets the same one, capturing the text
        /// between an opening anchor tag and its closing tag as "name".
        /// </summary>
        public static string GetDirectoryListingRegexForUrl(string url)
        {
            return "<a href=\".*\">(?<name>.*)</a>";
        }
        /// <summary>
        /// Fetches a web server's directory listing page and returns the captured link texts in
        /// page order. On any exception it logs and returns whatever was collected, usually an
        /// empty list, never null.
        /// </summary>
        public static IList<string> GetWebDir(string repoPath)
        {
            IList<string> urlList = new List<string>();
            string url = repoPath;
            try
            {
                System.Net.HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                using (System.Net.HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (System.IO.StreamReader reader = new StreamReader(response.GetResponseStream())) 
                    {
                        string html = reader.ReadToEnd();

                        Regex regex = new Regex(GetDirectoryListingRegexForUrl(url));

                        MatchCollection matches = regex.Matches(html);

                        if (matches.Count > 0)
                        {
                            foreach (Match match in matches)
                            {
                                if (match.Success)
                                {
                                    GroupCollection groups = match.Groups;
                                    // Indexing by a group name defined in the pattern always
                                    // yields a Group object; ToString gives its captured text.
                                    object o = groups["name"];
                                    if (o != null)
                                    {
                                        string nam = o.ToString();
                                        logger.Debug( nam);
                               
                                        urlList.Add(nam);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Debug("Crashed in GetWebDir()" + e.Message,e);
            }
            return urlList;
        }

        /// <summary>
        /// Saves the schema list from the repository's list.php to "templist.txt", relative to the
        /// current working directory, and returns that name. Returns null after a failed download
        /// or an exception, showing a message box only for the download failure.
        /// </summary>
        private string DownloadSchemaList()
        {
            string ret=null;
            try
            {
                string url = ServerSetup.getInstance().RepoRootSchema + "/list.php";
                string dest = "templist.txt";

                string s = "";
                if (DownloadFileAsynch(url, dest, s) < 0)
                {
                    MessageBox.Show("Cannot get schema directory list");

                }
                else
                {
                    logger.Debug("Schema downloaded:" + dest);
                    ret = dest;
                }

            }
            catch (Exception e)
            {
                logger.Error("Load schema" + e.Message,e);
            }

            return ret;
        }

        

        /// <summary>
        /// Replaces every '-' and '_' with a space, e.g. "fast-food_v2" becomes "fast food v2"; a
        /// null argument throws to the caller.
        /// </summary>
        private string FormatSchemaNameForList(string s)
        {
            StringBuilder sbdisp = new StringBuilder(100);
            int i;
            int n = s.Length;
            for (i = 0; i < n; i++)
            {
                char c = s[i];
                if (c == '-' || c == '_')
                    c = ' ';
                sbdisp.Append(c);
            }
            return sbdisp.ToString();
        }
        #endregion

        #region IMAGES

        /// <summary>
        /// Returns true at once when ServerSetup already has pictures, so repeat calls do not
        /// download again. Otherwise it fetches the image list into setup\list.php, keeps .jpg and
        /// .png names (case-insensitive) and downloads each into TEMP\IMAGES under appRootDir. Each
        /// name is recorded in PicNames. It returns true only when the list arrived and no image
        /// failed, showing a message box otherwise.
        /// </summary>
        private bool DownloadImages()
        {
            bool imagesOk = false;
            int nFailed = 0;

            try
            {
                ServerSetup setupInst = ServerSetup.getInstance();
                if (setupInst.picCnt > 0)
                    return true;



                // get the list of images
                string urlDir = Path.Combine(repoRootExe, "images");
                string url = urlDir + "/list.php";
                string localFile = "setup\\list.php";

                // The list is saved under a relative "setup" folder, so it lands in the current
                // working directory.
                if (!Directory.Exists("setup"))
                    Directory.CreateDirectory("setup");

                ////////// get the list
                string s = "list.php";
                // A failed list download falls through with imagesOk still false, so the outcome
                // is logged as FAIL and the message box is shown.
                if (DownloadFileAsynch(url, localFile, s) < 0)
                {

                }
                else
                {

                    FileInfo ff = new FileInfo(localFile);
                    if (!ff.Exists)
                    {
                        logger.Debug("Image list not found");
                    }
                    else
                    {

                        TextReader tr = new StreamReader(localFile);
                        IList<string> list = new List<string>();

                        while (true)
                        {
                            string l = tr.ReadLine();
                            if (l == null)
                            {
                                break;
                            }
                            list.Add(l);
                            logger.Debug(l);
                        }
                        tr.Close();

                        IList<string> sublist = new List<string>();
                        if (list.Count < 1)
                            return true;    // server may not have this dir

                        foreach (string ss in list)
                        {
                            string sf = ss;
                            // LastIndexOf must be above 0, so a name that starts with its only
                            // dot, such as ".png", is skipped, while "photo.JPG" is kept.
                            int iix = sf.LastIndexOf(".");
                            if (iix > 0)
                            {
                                string ext = sf.Substring(iix);
                                if (String.Compare(ext, ".jpg", true) == 0 || String.Compare(ext, ".png", true) == 0)
                                {
                                    sublist.Add(sf);
                                }
                            }
                        }
                        if (sublist.Count > 0)
                        {
                            // get destination

                            string destDir = Path.Combine(appRootDir, "TEMP\\IMAGES");
                            if (!Directory.Exists(destDir))
                                Directory.CreateDirectory(destDir);


                            // Published for other code to find the slideshow pictures, even if
                            // some of them later fail.
                            imageDestDir = destDir;
                            // Sized to the number of matching names; entries are filled in order
                            // of success, so failed names leave trailing nulls and picCnt gives
                            // the real count.
                            setupInst.PicNames = new string[sublist.Count];
                            // download all in list
                            foreach (string ss in sublist)
                            {
                                string sf = ss;
                                string imgurl = urlDir + "\\" + sf;
                                string dtemp = Path.Combine(destDir, sf);

                                // A listed name such as "..\x.jpg" that resolves outside the image
                                // folder is refused and counted as a failure instead of being
                                // written.
                                if (!IsPathInsideFolder(destDir, dtemp))
                                {
                                    logger.Debug("Image name outside image folder:" + sf);
                                    nFailed++;
                                    continue;
                                }

                                FileInfo ft = new FileInfo(dtemp);
                                bool iserr = false;
                                // A file already on disk counts as a success without being
                                // downloaded again.
                                if (!ft.Exists)
                                {
                                    if (DownloadFileAsynch(imgurl, dtemp, "") < 0)
                                        iserr = true;
                                }
                                if (iserr)
                                    nFailed++;
                                else
                                {
                                    // add this one
                                    setupInst.PicNames[setupInst.picCnt] = sf;
                                    setupInst.picCnt++;
                                }
                            }

                        }
                        if (nFailed < 1)
                            imagesOk = true;

                    }

                }

                string outcome;
                if (imagesOk)
                    outcome = "OK";
                else
                    outcome = "FAIL";
                logger.Debug("Download images:"+ outcome);

                if(!imagesOk)
                    MessageBox.Show("Cannot download images");
            }
            catch (Exception e)
            {
                logger.Error("Exception DownloadImages"+ e.Message,e);

            }

            return imagesOk;
        }

        /// <summary>
        /// Resolves both paths with GetFullPath and adds exactly one separator to the base, so
        /// "C:\A\IMAGES2\x.jpg" is not accepted under base "C:\A\IMAGES". Comparison ignores case.
        /// Any exception from path resolution gives false.
        /// </summary>
        private static bool IsPathInsideFolder(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Centres panel1 in the form, the tab control in panel1, and the result label, its header
        /// label and both restart buttons across the tab control's width; integer division can
        /// leave one pixel of offset.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {            
            int formWidth = this.Width;
            int panelWidth = panel1.Width;

            panel1.Left = (formWidth - panelWidth) / 2;

            int tabcw = tabControl1.Width;
            tabControl1.Left = (panelWidth - tabcw)/2;

            int ix = label45.Width;
            label45.Left = (tabcw - ix)/2;
            lbSuccessOrFail.Left = (tabcw - lbSuccessOrFail.Width) / 2;

            btnRestartLater.Left = (tabcw-btnRestartLater.Width) / 2;
            btnRestartNow.Left = (tabcw - btnRestartNow.Width) / 2;

        }

        #region DOWNLOADS

        /// <summary>
        /// Fetches one file from repoRootExe into outPath under the same existing-file policy as
        /// DownloadTemplate. Returns 0 when the file was downloaded or deliberately skipped, and -1
        /// on a failed download or an exception. A skip clears the status text.
        /// </summary>
        internal int DownloadGenericAsynch(string fname, string header)
        {
            int ret = -1;
            try
            {
                bool doIt=true;
                string url = repoRootExe + fname;
                string dest = outPath + fname;

                string s = "Getting " + fname;
                StatusMsg(s);

                if (instance.AutoNoOnExist)
                {
                    if (DoesFileExist(dest))
                    {
                        myform.listBox1.Items.Add(dest + " already exists. Will not download");
                        doIt = false;
                    }
                }
                else
                {                
                    if (MessageYesNoIfFileExists(dest, "Destination file exists.\nDownload again?", fname,
                        System.Windows.Forms.DialogResult.Yes) !=
                        System.Windows.Forms.DialogResult.Yes)
                        doIt = false;
                }

                bool err = false;
                if (doIt)
                {
                    if (DownloadFileAsynch(url, dest, header) < 0)
                            err = true;
                }
                else
                    StatusMsg("");
                
                if (!err)
                    ret = 0;

            }
            catch (Exception e)
            {
                logger.Debug("DownloadGeneric:" + e.Message);
                
            }

            return ret;


        }
        #endregion

        /// <summary>
        /// While a download runs, the user chooses between keeping the form open or cancelling. Yes
        /// sets bExited so the completion handler shows no message box, cancels the transfer, waits
        /// until the client is idle and deletes the partial file. During an install or uninstall
        /// with no download, closing is refused without a prompt.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DownLoading())
            {
                DialogResult resp = MessageBox.Show("Cancel download in progress?", "", MessageBoxButtons.YesNo);
                if (resp == DialogResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    bExited = true;
                    webClient.CancelAsync();
                    while (webClient.IsBusy)
                    {
                        WaitLoop(500);
                    }
                    FileInfo file = new FileInfo(downLoadingThis);
                    file.Delete();
                }
            }
            else if (inSetup)
            {
                e.Cancel = true;
            }
        }


        #region PASSWORDS

        /// <summary>
        /// Only null or zero length counts as empty; a string of spaces does not.
        /// </summary>
        private bool isEmptyString(string s)
        {
            if (s == null || s.Length < 1)
                return true;
            return false;
        }

        /// <summary>
        /// After this, GetMySqlPass returns newSqlPass before any registry or default value.
        /// </summary>
        private void ResetTheSqlPassToRegPass(string newSqlPass)
        {
            mMySqlPassword = newSqlPass;
            sMySqlPassConfirmed = "reg";
        }

        private bool mySqlPassIsFromField()
        {
            bool ret = false;

            if(!isEmptyString(sMySqlPassConfirmed) && sMySqlPassConfirmed.Equals("kb"))
            {
                ret = true;
            }
            return ret;
        }

        private bool mySqlPassIsFromReg()
        {
            bool ret = false;

            if(!isEmptyString(sMySqlPassConfirmed) && sMySqlPassConfirmed.Equals("reg"))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Reads the second set of password boxes when cbAdvanced is unchecked; trimming makes an
        /// all-blank entry count as none.
        /// </summary>
        public bool HasSqlPassFldEntry()
        {
            bool ret = false;
            string pass;
            if (!cbAdvanced.Checked)
                pass = tbMySqlPassword2.Text.Trim();    // full window has all fields
            else
                pass = tbMySqlPassword.Text.Trim();     // regular window has  single set
            if (!isEmptyString(pass))
                ret = true;
            return ret;
            
        }


        /// <summary>
        /// Precedence: a stored mMySqlPassword wins. Otherwise it uses
        /// GaltenixRegKey.GenerateSqlPass, or the default when that is empty. A derived password is
        /// tested once by running psql as the root user. If psql is missing or the error text
        /// contains "authentication failed", the default is returned and remembered in
        /// tempSqlPassType. When the probe passes, the type stays empty, so each later call probes
        /// again.
        /// </summary>
        public  string GetMySqlPass()
        {            
            string p="";       
                
            if (!String.IsNullOrEmpty(mMySqlPassword))
            {
                p = mMySqlPassword;
            }
            else
            {
                p = GaltenixRegKey.GenerateSqlPass();

                if (String.IsNullOrEmpty(p))
                {          // NO REGISTRY THEN use the default from when this was first designed
                    p = this.defaPostgresRootPass;
                }
                else
                {
                    if (string.IsNullOrEmpty(tempSqlPassType))
                    {   // does it work? if no use the default.. this is here to do a single  test for None entered
                        string mysql = MyIO.GetPostgresExePath('\0');
                        if (!MyIO.DoesFileExist(mysql))
                        {
                            p = defaPostgresRootPass;
                            tempSqlPassType = "default";
                        }
                        else // test the p and if it doesnt exist then use the default
                        {

                            // The command runs only for its error text, which
                            // MyProcesses.RunCmdError holds afterwards.
                            RunPGSqlCmd(mysql, szRootUser, p, szShowDatabases, null);                        
                            // IndexOf must exceed 0, so the phrase counts only when it does not
                            // open the error text.
                            if (!string.IsNullOrEmpty(MyProcesses.RunCmdError) &&
                                MyProcesses.RunCmdError.IndexOf("authentication failed") > 0)
                            {
                                p = defaPostgresRootPass;
                                tempSqlPassType = "default";
                            }
                   
                        }
                    }
                    else
                    {
                        if (tempSqlPassType.Equals("default"))
                            p = defaPostgresRootPass;

                    }
                }


                
            }
            

                    return p;

        }

        /// <summary>
        /// Reads the first or second password boxes according to cbAdvanced. With cbShowPasswords
        /// checked only the first box must be non-empty; otherwise both must be filled and equal
        /// after trimming. Each failure shows a message box. userPass stays empty unless the method
        /// returns true.
        /// </summary>
        private bool ValidatePOSUserPasswords(out string userPass)
        {
            userPass="";
            string pass1;
            string pass2;

            bool ret = false;
            if (!cbAdvanced.Checked)
            {
                pass1 = tbPosUserPassword2.Text.Trim();
                pass2 = tbRetypedPassword2.Text.Trim();
            }
            else
            {
                pass1 = tbPosUserPassword.Text.Trim();
                pass2 = tbRetypedPassword.Text.Trim();
            }

            if(cbShowPasswords.Checked)
            {
                if(isEmptyString(pass1))
                {
                    MessageBox.Show("Enter the Windows password for POS user");                 
                }
                else
                {       

                    ret = true;
                    userPass = pass1;
                }
            }
            else
            {
                if(isEmptyString(pass1) || isEmptyString(pass2))
                {
                    MessageBox.Show("Enter the Windows password for POS user");
                    
                }
                else if(pass1.Equals(pass2))
                {
                    ret = true;
                    userPass = pass1;
                }
                else
                {
                    MessageBox.Show("POS user passwords do not match");
                }
                
            }

            return ret;
        }

        /// <summary>
        /// With cbAdvanced unchecked and cbShowPasswords2 checked it returns the main password box
        /// without trimming; every other case returns the trimmed retype box. The result is also
        /// cached in mRetypedPassword.
        /// </summary>
        private string GetPosUserRetypedPassword()
        {
            string pass = "";
            if (!cbAdvanced.Checked)
            {
                if (cbShowPasswords2.Checked)
                    pass = tbPosUserPassword2.Text;
                else
                    pass = tbRetypedPassword2.Text.Trim();
            }
            else
            {
                pass = tbRetypedPassword.Text.Trim();
            }
            mRetypedPassword = pass;
            return pass;
        }
        #endregion

        #region SETUP DATA

        private void GetSetupData()
        {
            if (!cbAdvanced.Checked)
            {
                mAltaId = tbGaltenixId2.Text.Trim();
                mAltaKey = tbGaltenixKey2.Text.Trim();
                mPosUserPassword = tbPosUserPassword2.Text.Trim();
                mRetypedPassword = tbRetypedPassword2.Text.Trim();
            }
            else
            {
                mAltaId = tbGaltenixId.Text.Trim();
                mAltaKey = tbGaltenixKey.Text.Trim();
                mPosUserPassword = tbPosUserPassword.Text.Trim();
                mRetypedPassword = tbRetypedPassword.Text.Trim();
            }
        }

        /// <summary>
        /// Checking "have server" means a terminal install; unchecked means this machine becomes
        /// the server.
        /// </summary>
        private bool IsServerInstallMode()
        {
            return !cbHaveServer.Checked;
        }

        /// <summary>
        /// Maps the OS version. Below 5.0, and 5.0 itself, are refused. 5.1 sets isWinXP. 6.1 sets
        /// isWin7. Anything else, such as 5.2, 6.0 or 6.2, asks whether to continue. On 6.1 it also
        /// records 64-bit and demands elevation unless the account is the built-in Administrator.
        /// installedApps is filled on every path. Returns false when the app should end.
        /// </summary>
        public bool OsVersionCheck()
        {
            int major = Environment.OSVersion.Version.Major;
            int minor = Environment.OSVersion.Version.Minor;
            bool notSupported = false;
            bool notTested = false;

            if (major < 5)
            {
                notSupported = true;
            }
            else if (major == 5)
            {
                if (minor < 1)
                    notSupported = true;
                else if (minor == 1)
                    isWinXP = true;
                else
                    notTested = true;
            }
            else if (major == 6)
            {
                if (minor == 1)
                    isWin7 = true;
                else
                    notTested = true;
            }
            else
                notTested = true;

            if (notSupported)
            {
                MessageBox.Show("Version is not supported");
                terminateApp = true;
            }
            else if (notTested)
            {
                DialogResult resp = MessageBox.Show("Has not been tested using this operating system\nContinue?", "", MessageBoxButtons.YesNo);
                if (resp != DialogResult.Yes)
                    terminateApp = true;
            }

            if (!terminateApp && isWin7)
            {
                if (MyProcesses.Is64Bit())
                    is64Bit = true;

                // the builtin administrator account does not need 'run as administrator'
                string sid = WindowsIdentity.GetCurrent().User.ToString();
                // A SID starting "S-1-5-" and ending "-500" is the built-in Administrator, which
                // runs elevated without the prompt, so the admin check is skipped for it.
                if (!(sid.StartsWith("S-1-5-") && sid.EndsWith("-500")))
                {
                    if (!UserInfo.IsAnAdministrator())
                    {
                        MessageBox.Show("You need to use 'run as administrator'\nfor this to work properly under windows 7\nWill now open directory...\nRight click the executable\nand select Run as Administrator");
                        string curDir = Directory.GetCurrentDirectory();
                        // Opens Explorer on the current directory so the user can restart the
                        // executable with Run as Administrator.
                        Process.Start("explorer.exe", "\"" + curDir + "\"");
                        terminateApp = true;
                    }
                }
            }

            installedApps = GetInstalledProgramNames();
            return !terminateApp;
        }
        #endregion

        #region WINDOWS USERS

        /// <summary>
        /// Escapes text that callers then wrap in double quotes, using the usual Windows
        /// command-line rules. A run of backslashes before a quote is doubled plus one, and a
        /// trailing run is doubled so it does not escape the closing quote. Other backslashes stay
        /// as they are. For example a\"b becomes a\\\"b and dir\ becomes dir\\; null gives "".
        /// </summary>
        private static string EscapeCmdArg(string s)
        {
            if (s == null)
                return "";
            StringBuilder sb = new StringBuilder(s.Length + 8);
            int slashes = 0;
            foreach (char c in s)
            {
                if (c == '\\')
                {
                    slashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', slashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', slashes);
                    sb.Append(c);
                }
                slashes = 0;
            }
            sb.Append('\\', slashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// Queries the Winlogon UserList key and, when the root user's entry is absent or not zero,
        /// adds a DWORD value of 0 named postgres with /f. A zero value there hides that account
        /// from the Windows logon screen. Failures are logged, not thrown, and the returned flag is
        /// never changed from false.
        /// </summary>
        private bool DoHidePostgresUser()
        {
            bool ret = false;
            try
            {
                string regExe = "REG";
                string userListKey = "\"hklm\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\\SpecialAccounts\\UserList\"";
                string args = "query " + userListKey;
                string result = MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                bool mustHide = false;

                if (!string.IsNullOrEmpty(MyProcesses.RunCmdError))
                {
                    string err = MyProcesses.RunCmdError;
                    // An error reporting the key cannot be found means no UserList key exists yet,
                    // so it must be created with the value.
                    if (err.IndexOf("unable to find") > 0)
                        mustHide = true;
                }
                else if (string.IsNullOrEmpty(result))
                {
                    mustHide = true;
                }
                else if (result.IndexOf(szRootUser) > 0)
                {
                    // Looks only at the last REG_DWORD in the output; 9 is the length of
                    // "REG_DWORD". For "postgres    REG_DWORD    0x0" the remainder contains
                    // "0x0", so nothing is written.
                    int ix = result.LastIndexOf("REG_DWORD");
                    if (ix > 0)
                    {
                        if (result.Substring(ix + 9).IndexOf("0x0") < 0)
                            mustHide = true;
                    }
                    else
                        mustHide = true;
                }
                else
                {
                    mustHide = true;
                }

                if (mustHide)
                {
                    // The value name is the literal postgres, not szRootUser, so both must change
                    // together.
                    args = "add " + userListKey + " /v \"postgres\" /t REG_DWORD /d 0 /f";
                    result = MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                    // Success is recognised only by REG's " completed successfully" text in the
                    // output.
                    if (result.IndexOf(" completed successfully") > 0)
                    {
                        logger.Debug("Deactivated root user login");
                    }
                    else
                    {
                        logger.Debug("Cannot deactivate root user login:" + result);
                        if (!string.IsNullOrEmpty(MyProcesses.RunCmdError))
                            logger.Debug("  Err:" + MyProcesses.RunCmdError);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception DoHidePostgresUser" + e.Message, e);
            }
            return ret;
        }

        /// <summary>
        /// Stops the service before deleting it so its files are released, deletes the service
        /// registration, removes the Windows account, then deletes the install folder with DelRd.
        /// Each command waits up to the given timeout. Command failures are not checked, and the
        /// result stays false.
        /// </summary>
        private bool DoRemovePostgresSql()
        {
            bool ret = false;
            try
            {
                bool wait = true;
                int timeout = 2500;
                logger.Debug("Stopping the postgres service");
                MyProcesses.RunCmd("net", "stop postgresql-9.1", wait, timeout);
                logger.Debug("Deleting the postgres service");
                MyProcesses.RunCmd("sc", "delete postgresql-9.1", wait, timeout);
                logger.Debug("Removing the postgres user");
                MyProcesses.RunCmd("net", "user postgres /delete", wait, timeout);
                logger.Debug("Postgres SQL removed!");
                DelRd("C:\\pgsql");
                logger.Debug("Postgres SQL removed!");
            }
            catch (Exception e)
            {
                logger.Error("Removing postgresSQL" + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Writes four Winlogon values that together make Windows log on automatically as the POS
        /// user at startup. The user name and password are escaped before being placed inside
        /// quotes. REG output and errors are ignored, and the result stays false.
        /// </summary>
        private bool DoSetAutoLogon()
        {
            bool ret = false;
            try
            {
                string userName = instance.PosUserName;
                string userPass = GetPosUserPassword();
                string regExe = "REG";
                string winlogonKey = "\"hklm\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\"";
                string args;

                args = "add " + winlogonKey + " /v \"DefaultUserName\" /d \"" + EscapeCmdArg(userName) + "\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "add " + winlogonKey + " /v \"DefaultPassword\" /d \"" + EscapeCmdArg(userPass) + "\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "add " + winlogonKey + " /v \"AutoAdminLogon\" /d \"1\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "add " + winlogonKey + " /v \"ForceAutoLogon\" /d \"1\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
            }
            catch (Exception e)
            {
                logger.Error("Exception DoSetAutoLogon:" + e.Message, e);
            }
            return ret;
        }

        /// <summary>
        /// Deletes the same four Winlogon values DoSetAutoLogon writes; REG output is not checked,
        /// so a value that was never set causes no error here.
        /// </summary>
        private bool DoRemoveAutoLogon()
        {
            bool ret = false;
            try
            {
                string regExe = "REG";
                string winlogonKey = "\"hklm\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\"";
                string args;

                args = "delete " + winlogonKey + " /v \"DefaultUserName\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "delete " + winlogonKey + " /v \"DefaultPassword\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "delete " + winlogonKey + " /v \"AutoAdminLogon\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
                args = "delete " + winlogonKey + " /v \"ForceAutoLogon\" /f";
                MyProcesses.RunCmd(regExe, args, true, 1500, false, true, 0);
            }
            catch (Exception e)
            {
                logger.Error("Exception DoRemoveAutoLogon:" + e.Message, e);
            }
            return ret;
        }
        #endregion

        #region PAGE CONTROL
        /// <summary>
        /// call by button click to select page
        /// </summary>
        /// <param name="newPage"></param>
        int SelectTabPage(int newPage)
        {
            // During init it switches pages without validation. Otherwise the current page must
            // pass validatePage, fromButtons is set before the switch so tabControl1_Selecting
            // allows it, and the title is set: pages 0 to 2 "Server Install", page 4 "Terminal
            // Install", any other page an empty title. Returns the previous index, or -1 when
            // validation refused.
            int ret = -1;
            int oldPage = tabControl1.SelectedIndex;
            if(doingInit)
            {
                fromButtons = true;
                tabControl1.SelectedIndex = newPage;
                ret = oldPage;
            }
            else
            {
                if (validatePage(tabControl1.SelectedIndex))
                {
                    fromButtons = true;
                    tabControl1.SelectedIndex = newPage;

                    // make title             

                    string tit="";
                    switch(newPage)
                    {
                        case 0:
                        case 1:
                        case 2:
                            tit = "Server Install";
                            break;
                        case 3:
                            break;
                        case 4:
                            tit = "Terminal Install";
                            break;
                        case 5:
                            break;
                    }

                    lbFormTitle.Text = tit;
                    ret = oldPage;
                }
            }
            return ret;
        }


        /// <summary>
        /// from the OnTabSelectionEvent -  stop the 'page next' button if there is data invalid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // The flag is consumed on every selection attempt, so each button-driven change allows
            // exactly one switch.
            if(!fromButtons)
                e.Cancel = true;
            fromButtons = false;
        }

        /// <summary>
        /// check the current page - if fields not filled, then stop page selection
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private bool validatePage(int page)
        {
            // Only page 1 is checked, and only for an empty SQL password; GetMySqlPass may run
            // psql here, so leaving that page can pause briefly.
            bool changePage = false;
            if (page == 1)
            {
                string pass = GetMySqlPass();
                if (pass.Length < 1)
                {
                    MessageBox.Show("Enter the password for SQL database");
                    return changePage;
                }
            }
            
            // can change the page
            changePage = true;

            return changePage;
        }
        #endregion

        #region MISC ROUTINES

        private bool DoesFileExist(string file)
        {
            return MyIO.DoesFileExist(file);
        }

        /// <summary>
        /// Returns defResp without a prompt when the file does not exist; otherwise it returns the
        /// user's Yes or No.
        /// </summary>
        private DialogResult MessageYesNoIfFileExists(string file, string message, string caption, DialogResult defResp)
        {
           DialogResult resp = defResp;
            bool fileExists = DoesFileExist(file);
            if (fileExists)
                resp = MessageBox.Show(message, caption, MessageBoxButtons.YesNo);

            return resp;
        }

        /// <summary>
        /// Shows only the last four characters, e.g. "ABCDEFGH" becomes "SvT:...EFGH"; four
        /// characters or fewer are returned whole, and null gives "".
        /// </summary>
        private string DisplayServiceTag(string tag)
        {
            string ret = "";
            if (tag == null)
                return ret;
            if (tag.Length > 4)
                ret = "SvT:..." + tag.Substring(tag.Length - 4);
            else
                ret = tag;
            return ret;


        }
        #endregion

        #region LICENSES

        /// <summary>
        /// Reads the stored entry for this terminal and software type through RegAccess, parses it
        /// as a SoftwareTag and returns true when it carries a service tag. That tag is also kept
        /// in lastValdSvTag for display.
        /// </summary>
        private bool HasSoftwareLicense(string termnoStr, string softwareTypeStr)
        {
            bool ret = false;

            string val = RegAccess.GetTermData(termnoStr, softwareTypeStr);
            if (!isEmptyString(val))
            {
                SoftwareTag sofTag = new SoftwareTag(val);
                if (!isEmptyString(sofTag.ServiceTag))
                {

                    lastValdSvTag = sofTag.ServiceTag;
                    ret = true;
                }
            }
            return ret;
        }
        #endregion
    }
}
