using System;
using System.IO;

namespace TalroLor {
    /// <summary>
    /// The all-users shortcut folders, and shortcuts written as plain internet-shortcut text
    /// (no COM shell link).
    /// </summary>
    public static class StartupLinkUtil {
        public static string allUserDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        public static string allUserStartUpPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
        // All-users Start Menu\Programs; the system gives the XP or the Win7 location
        public static string win7Programs = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
        public static string xpPrograms = win7Programs;

        public static void CreateShortcut(string linkDir, string linkName, string targetExe, string description) {
            using (StreamWriter writer = new StreamWriter(Path.Combine(linkDir, linkName))) {
                writer.WriteLine("[InternetShortcut]");
                writer.WriteLine("URL=file:///" + targetExe.Replace('\\', '/'));
                writer.WriteLine("Comment=" + description);
            }
        }
    }
}
