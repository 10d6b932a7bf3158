using System.Text;

namespace TalroLor {
    /// <summary>
    /// Simple3Des with the keys of the encrypted install files (xHexdIni). Decrypt2 reads files
    /// written with the second key.
    /// </summary>
    public static class xSimple3Des {
        private static byte[] key = Encoding.ASCII.GetBytes("XKEY_PLACEHOLDER_24BYTES");
        private static byte[] iv = Encoding.ASCII.GetBytes("XIV_PLAC");
        private static byte[] key2 = Encoding.ASCII.GetBytes("KEY2_PLACEHOLDER_24BYTES");
        private static byte[] iv2 = Encoding.ASCII.GetBytes("IV2_PLAC");

        public static string SimpleTripleDesEncrypt(string data) {
            return Simple3Des.SimpleTripleDesEncrypt(data, key, iv);
        }
        public static string SimpleTripleDesDecrypt(string data) {
            return Simple3Des.SimpleTripleDesDecrypt(data, key, iv);
        }
        public static string SimpleTripleDesDecrypt2(string data) {
            return Simple3Des.SimpleTripleDesDecrypt(data, key2, iv2);
        }
    }
}
