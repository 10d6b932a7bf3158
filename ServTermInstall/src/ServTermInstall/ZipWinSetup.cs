using System;
using System.IO;

using TalroLor;

namespace ServTermInstall
{
    /// <summary>
    /// One package of the install: its zip is downloaded from the exe repository into the install
    /// folder, unzipped to unzipped\&lt;unzipSubdir&gt; and its installer (msi or setup.exe) run
    /// from there.
    /// </summary>
    public class ZipWinSetup
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public string zipFilename;
        public string windowTitle = "";     // title of the installer's window, waited on
        public string exeName = "";         // the .msi or setup.exe in the zip
        public string setupDest = "";       // where the installed .exe files end up
        private string unzipSubdir = "";
        private string zipPassword = null;

        public ZipWinSetup(string zipFilename)
        {
            this.zipFilename = zipFilename;
        }

        public ZipWinSetup(string zipFilename, string windowTitle, string exeName, string unzipSubdir, string setupDest)
            : this(zipFilename, windowTitle, exeName, unzipSubdir, setupDest, null)
        {
        }

        public ZipWinSetup(string zipFilename, string windowTitle, string exeName, string unzipSubdir, string setupDest, string zipPassword)
        {
            this.zipFilename = zipFilename;
            this.windowTitle = windowTitle;
            this.exeName = exeName;
            this.unzipSubdir = unzipSubdir;
            this.setupDest = setupDest;
            this.zipPassword = zipPassword;
        }

        // the zip ends up in the form's outPath; a failed download deletes it
        public bool downLoad()
        {
            Form1 form = Form1.myform;
            return form.DownloadGenericAsynch(zipFilename, zipFilename) == 0 && File.Exists(form.outPath + zipFilename);
        }

        public bool unzip(string fromDir, string toDir)
        {
            return Form1.DoExtract(Form1.ConcatPathToFilename(fromDir, zipFilename),
                Form1.ConcatPaths(toDir, unzipSubdir), "", zipPassword);
        }

        public bool setup(string unzippedRoot)
        {
            string setupFile = Form1.ConcatPathToFilename(Form1.ConcatPaths(unzippedRoot, unzipSubdir), exeName);
            if (!File.Exists(setupFile))
            {
                logger.Debug("Setup not found:" + setupFile);
                return false;
            }
            bool isMsi = exeName.ToLower().EndsWith(".msi");
            if (isMsi)
                MyProcesses.RunCmd("MSIEXEC.exe", "/i \"" + setupFile.Replace('/', '\\') + "\"" + Form1.myform.quietInstallStr, false, 0);
            else
                MyProcesses.RunCmd(setupFile, "", false, 0);
            bool ret = MyProcesses.RunCmdExitCode == -99;       // started in its own window
            if (isMsi) MyProcesses.WaitForProcessEnd("Windows Installer");
            MyProcesses.WaitForProcessEnd(windowTitle);
            return ret;
        }
    }
}
