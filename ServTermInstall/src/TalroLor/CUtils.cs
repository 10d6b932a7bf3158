using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;

namespace TalroLor {
    /// <summary>
    /// Small string, path and file helpers shared by the installer.
    /// </summary>
    public static class CUtils {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static Random random = new Random();

        /// <summary>
        /// As C atoi: blanks, an optional sign, then digits up to the first non-digit; 0 when
        /// there are none.
        /// </summary>
        public static int atoi(string s) {
            return atoi(s, 0);
        }
        public static int atoi(string s, int start) {
            int i = start, n = 0;
            bool neg = false;
            while (i < s.Length && (s[i] == ' ' || s[i] == '\t')) i++;
            if (i < s.Length && (s[i] == '-' || s[i] == '+')) neg = s[i++] == '-';
            for (; i < s.Length && s[i] >= '0' && s[i] <= '9'; i++) n = n * 10 + (s[i] - '0');
            return neg ? -n : n;
        }
        /// <summary>
        /// The bytes of a struct as laid out in memory (its StructLayout decides the packing).
        /// </summary>
        public static byte[] RawSerialize(object anything) {
            int size = Marshal.SizeOf(anything);
            byte[] raw = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try {
                Marshal.StructureToPtr(anything, buffer, false);
                Marshal.Copy(buffer, raw, 0, size);
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
            return raw;
        }
        public static bool fileExist(string fname) {
            return File.Exists(fname);
        }
        public static string BackSlashPathString(string path) {
            return path.Replace('/', '\\');
        }
        public static string FwdSlashUriString(string uri) {
            return uri.Replace('\\', '/');
        }
        public static string UriCombine(string baseUri, string relUri) {
            return baseUri.TrimEnd('/') + "/" + relUri.TrimStart('/');
        }
        public static int GetRandomNumberInRange(int min, int max) {
            return random.Next(min, max + 1);
        }
        /// <summary>
        /// Returns the folder part with its trailing separator, or "" when there is none; file
        /// gets the rest.
        /// </summary>
        public static string SplitPathFilename(string path, out string file) {
            int i = path.LastIndexOfAny(new char[] { '\\', '/' });
            file = path.Substring(i + 1);
            return path.Substring(0, i + 1);
        }
        /// <summary>
        /// Moves src over dest; the old dest is kept as dest + ".bak".
        /// </summary>
        public static bool RenameWithBackup(string src, string dest) {
            bool r = false;
            try {
                if (File.Exists(dest)) {
                    string bak = dest + ".bak";
                    if (File.Exists(bak)) File.Delete(bak);
                    File.Move(dest, bak);
                }
                File.Move(src, dest);
                r = true;
            } catch (Exception ex) {
                logger.Error("RenameWithBackup " + src + " " + dest + ":" + ex.Message);
            }
            return r;
        }
    }
}
