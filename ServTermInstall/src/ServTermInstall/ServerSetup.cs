/*
 * Loads installer options once per process and exposes them as properties. The constructor picks
 * an options file and parses it into a key table with WelbeTix.CSParser. It copies the keys it
 * recognises into fields, then builds the four download roots from the repository address. Callers
 * reach the single instance through getInstance, so the file is read, and any warning dialogs
 * appear, only on the first call. The application and data folders come from Hula.Paths when the
 * static fields first initialise.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace ServTermInstall
{
	public class ServerSetup
	{
		static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Default repository address. The URI key replaces it, and the constructor then builds
		/// every download root from whichever value is current.
		/// </summary>
		static private string repoUri = "https://eappcloud.example/";

		/// <summary>
		/// These roots are set only in the constructor, after the options file has been read, by
		/// appending fixed paths to repoUri.
		/// </summary>
		static private string repoRootSchema;
		static private string repoRootExe;
		static private string repoRootPostGres;
		static private string repoRootTVHost;

		/// <summary>
		/// Holds every key parsed from the options file, including keys this class never reads.
		/// </summary>
		Hashtable setupHash = new Hashtable();
		DirectoryInfo setupDir = null;

		string splashScreenPath = null;

		// the root directory on this machine that gets shared
		static string appRootDir = Hula.Paths.AppRootDir;
		static string dataRootDir = Hula.Paths.DataRootDir;

		/// <summary>
		/// Default install output folder under the application root. OUTDIR or ROOTDIR in the
		/// options file replace it.
		/// </summary>
		static string outPath = Path.Combine(appRootDir, "install\\5_0_0_0");
		string brnKeyword = "HulaPOS";
		string setupFileName = "Setup.ini";
		FileInfo setupFile = null;

		bool autoNoOnExist = false;
		string POSUserName = "HULAPOS";
		bool useMsiExec = true;
        bool quickTest = false;
        int debugStartPage = -1;
		int msglev = 4;		// default display level

        public bool usingTestSetupFile = false;

        public bool NoTermNameChange = false;

		public string HulaPasswordHelpStr = "Hula will create a separate Windows user account \"hulapos\".\nFor security purposes this password should be changed from the default \"PASSWORD\".\nNote that this password must be the same on all HulaPOS terminals to allow file sharing.";
		public string MySQLPasswordHelpStr = "Enter the MySQL root user password.\nThis is needed to connect to the HulaPOS database.\nIf you have other databases in MySQL on this computer\ndo NOT install HulaPOS on this computer as this password\nwill be changed for security reasons.";
		public string FinalMessageStr = "******************************\nYou have now installed HulaPOS\n******************************";

		public string[] PicNames = null;
		public int picCnt = 0;
        public bool showPix = true;
        bool testdllmode = false;

		// singleton...
		private static ServerSetup instance = null;
		
		/// <summary>
		/// Looks for the options file in a fixed order and uses the first one that exists: the test
		/// file, then Install under the application root, then the current directory. Only the test
		/// file sets usingTestSetupFile and shows a warning.
		/// </summary>
		private ServerSetup()
		{
			try
			{
                setupDir = new System.IO.DirectoryInfo(".");
                setupFile = new FileInfo("C:\\TEMP\\HULATESTSETUP.INI");
                if (!setupFile.Exists)
                {
                    setupFile = new FileInfo(Path.Combine(appRootDir, "Install\\" + setupFileName));
                    if (!setupFile.Exists)
                    {
                        setupFile = new FileInfo(setupDir.FullName + "\\" + setupFileName);
                    }
                }
                else
                {
                    usingTestSetupFile = true;
                    MessageBox.Show("WARNING! Using TEST SETUP FILE: " + setupFile.FullName, "Hula Server Setup");
                }
				// If no candidate exists, every option keeps its built-in default.
				if (setupFile.Exists)
				{
					ReadSetupFile(setupFile);
				}
				/* override the keys with the ones that are preferred*/
				repoRootSchema = AddLastSlash(repoUri) + "repos/hula/5.0/install/schema/";
				repoRootExe = AddLastSlash(repoUri) + "repos/hula/5.0/install/exes/";
				repoRootPostGres = AddLastSlash(repoUri) + "repos/hula/installers/pgsql/";
				repoRootTVHost = AddLastSlash(repoUri) + "repos/hula/installers/tvhost/";

                if (usingTestSetupFile)
                {
                    string ss = "Downloads will be from " + repoUri;
                    logger.Debug(ss);
                    logger.Debug("PG" + repoRootPostGres);
                    MessageBox.Show(ss);
                }
			}
			catch (Exception ex)
			{
                logger.Error("Error Initializing Setup", ex);
				MessageBox.Show(ex.ToString());
				// Any failure during setup ends the process with exit code -1 after the error has
				// been shown.
				Environment.Exit(-1);
			}
		}
		
		/// <summary>
		/// Creates the instance on the first call and returns the same object afterwards.
		/// </summary>
		public static ServerSetup getInstance()
		{
			if (instance == null)
			{
				instance = new ServerSetup();
			}
				
			return instance;
		}

        /// <summary>
        /// Returns def when the value is missing or does not parse. For example, "7" gives 7 and
        /// "abc" gives def.
        /// </summary>
        static int GetIntOpt(object o, int def)
        {
            int ret = def;
            if (o != null) // make sure not null
            {
                if (!int.TryParse(o.ToString(), out ret))
                    ret = def;
            }
            return ret;
        }

        /// <summary>
        /// A missing value keeps def. A present value is true only for YES, TRUE or 1 in any case,
        /// ignoring surrounding spaces, so "no" or "maybe" gives false.
        /// </summary>
        static bool GetBoolOpt(object o, bool def)
        {
            bool ret = def;
            if (o != null) // make sure not null
            {
                string s = o.ToString().ToUpper().Trim();
                if (s == "YES" || s == "TRUE" || s == "1")
                    ret = true;
                else
                    ret = false;
            }
            return ret;
        }

		/// <summary>
		/// Appends a forward slash unless the path already ends in either slash. For example, "x"
		/// becomes "x/", while "x\" and an empty string are returned unchanged.
		/// </summary>
		string AddLastSlash(string path)
		{
			int len = path.Length;
			if (len > 0)
			{
				char c = path[len-1];
				if (c != '\\' && c != '/')
					path = path + "/";
			}
			return path;
		}

		/// <summary>
		/// Copies the recognised keys into fields. An exception is shown to the user but not
		/// rethrown, so fields set before the failing key keep their new values.
		/// </summary>
		void ReadSetupFile(FileInfo file)
		{
			try
			{
				WelbeTix.CSParser parser = new WelbeTix.CSParser(file);
				setupHash = parser.Hashtable;

				object o = setupHash["URI"]; // url path
				if (o != null)
				{
					repoUri = o.ToString();
				}
				o = setupHash["URIEXE"]; // url path
				if (o != null)
				{
					repoRootExe = AddLastSlash(o.ToString());
				}
				o = setupHash["URISCHEMA"]; // url path
				if (o != null)
				{
					repoRootSchema = AddLastSlash(o.ToString());
				}
				o = setupHash["OUTDIR"]; // out path
				if (o != null)
				{
					outPath = AddLastSlash(o.ToString());
				}
				// ROOTDIR is checked after OUTDIR, so it wins when both are present.
				o = setupHash["ROOTDIR"]; // out path
				if (o != null)
				{
					outPath = AddLastSlash(o.ToString());
				}
				o = setupHash["AUTO_NO_ON_EXIST"]; // leave existing files
				if (o != null)
				{
					autoNoOnExist = GetBoolOpt(o, autoNoOnExist);
				}
				o = setupHash["POS_USER_NAME"]; // username
				if (o != null)
				{
					string scratch = o.ToString();
					if (scratch != null )
						POSUserName = scratch;
				}
				o = setupHash["USE_MSIEXEC"]; // msiexec installation
				if (o != null)
				{
					useMsiExec = GetBoolOpt(o, useMsiExec);
				}
				
				// The value is passed straight in because GetBoolOpt already keeps the default
				// when the key is absent.
				showPix = GetBoolOpt(setupHash["SHOW_PIX"], showPix);

                o = setupHash["QUICK_TEST"]; // testing flag
                if (o != null)
                {
                    quickTest = GetBoolOpt(o, quickTest);
                }

                o = setupHash["DEBUG_START_PAGE"]; // test page
                debugStartPage = GetIntOpt(o, debugStartPage);

				msglev = GetIntOpt(setupHash["MSG_LEV"], msglev);
                NoTermNameChange = GetBoolOpt(setupHash["NO_TERM_NAME_CHANGE"], NoTermNameChange);

                o = setupHash["TEST_DLL_ONLY"]; // dll test flag
                testdllmode = GetBoolOpt(o, testdllmode);
			}
			catch (Exception ex)
			{
                logger.Error("Error Reading the Setup File ServerSetup.ini", ex);
				MessageBox.Show("ERROR READING THE SETUP FILE :\n" + ex.ToString());
			}
		}
		

		public bool isTestDllMode
        {
            get { return testdllmode; }
        }


		public int MsgLev
        {
            get { return msglev; }
        }

        public bool QuickTest
        {
            get { return quickTest; }
        }

        public bool UseMsiExec
        {
            get { return useMsiExec; }
			set { useMsiExec = value; }
        }

        public string PosUserName
        {
            get { return POSUserName; }
        }

        public bool AutoNoOnExist
        {
            get { return autoNoOnExist; }
        }
		public string RepoUri
		{
			get { return repoUri; }
		}
		
		public string RepoRootSchema
        {
            get { return repoRootSchema; }
        }

        public string RepoRootExe
        {
            get { return repoRootExe; }
        }

        public string RepoRootPostGres
        {
            get { return repoRootPostGres; }
        }

        public string RepoRootTVHost
        {
            get { return repoRootTVHost; }
        }

        public string OutPath
        {
            get { return outPath; }
        }

		public string BrnKeyword
        {
            get { return brnKeyword; }
            set { brnKeyword = value; }
        }

		public string SplashScreenPath
        {
            get { return splashScreenPath; }
            set { splashScreenPath = value; }
        }

		/// <summary>
		/// The trailing slash is added on every read, and the stored folder is left unchanged.
		/// </summary>
		public string AppRootDirSlash
		{
			get { return AddLastSlash(appRootDir); }
		}

		public string DataRootDirSlash
		{
			get { return AddLastSlash(dataRootDir); }
		}

        public int DebugStartPage
        {
            get { return debugStartPage; }
        }
    }
}
