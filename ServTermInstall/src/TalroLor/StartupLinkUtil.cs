using System;
using System.IO;
using System.Text;

namespace TalroLor {
    /// <summary>
    /// The all-users shortcut folders, and shortcuts written as Windows shell links: the binary .lnk
    /// format (a 76-byte header, a LinkInfo holding the target's local path, the description as the
    /// link's name), in managed code, so no COM shell is needed.
    /// </summary>
    public static class StartupLinkUtil {
        public static string allUserDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        public static string allUserStartUpPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
        // All-users Start Menu\Programs; the system gives the XP or the Win7 location
        public static string win7Programs = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
        public static string xpPrograms = win7Programs;

        private static readonly Guid shellLinkClsid = new Guid("00021401-0000-0000-C000-000000000046");
        private const int HasLinkInfo = 0x02, HasName = 0x04, IsUnicode = 0x80;

        public static void CreateShortcut(string linkDir, string linkName, string targetExe, string description) {
            byte[] path = Encoding.Default.GetBytes(targetExe + "\0");
            const int headerSize = 0x1C, volumeIdSize = 0x11;

            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(linkDir, linkName)))) {
                // ShellLinkHeader
                w.Write(0x4C);
                w.Write(shellLinkClsid.ToByteArray());
                w.Write(HasLinkInfo | HasName | IsUnicode);
                w.Write(0);                             // file attributes
                w.Write(new byte[3 * 8 + 4 + 4]);       // creation, access, write times, file size, icon index
                w.Write(1);                             // SW_SHOWNORMAL
                w.Write(new byte[2 + 2 + 4 + 4]);       // hot key, reserved

                // LinkInfo: a volume id (fixed drive, no label), the local base path, an empty suffix
                w.Write(headerSize + volumeIdSize + path.Length + 1);
                w.Write(headerSize);
                w.Write(1);                             // VolumeIDAndLocalBasePath
                w.Write(headerSize);
                w.Write(headerSize + volumeIdSize);
                w.Write(0);
                w.Write(headerSize + volumeIdSize + path.Length);
                w.Write(volumeIdSize);
                w.Write(3);                             // DRIVE_FIXED
                w.Write(0);                             // serial number
                w.Write(0x10);                          // label offset
                w.Write((byte)0);
                w.Write(path);
                w.Write((byte)0);

                // NAME_STRING, then the terminal block
                w.Write((short)description.Length);
                w.Write(Encoding.Unicode.GetBytes(description));
                w.Write(0);
            }
        }
    }
}
