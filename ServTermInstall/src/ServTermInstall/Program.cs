using System;
using System.Windows.Forms;

namespace ServTermInstall
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The command line arguments are read by
        /// Form1 itself through Environment.GetCommandLineArgs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // log4net settings come from the <log4net> section of ServTermInstall.exe.config.
            log4net.Config.XmlConfigurator.Configure();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
