/*
 * Encrypts a string with TripleDES into hex text and decrypts such hex back to the string. The
 * one-argument overloads use the class's fixed key and IV. The string overloads take them as ASCII
 * text. All of them end in the byte-array pair, which does the work. Text is encoded as UTF-8 and
 * cipher bytes are written as BitConverter hex. Decryption reports every failure by logging and
 * returning an empty string.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace TalroLor {
    /// <summary>
    /// TripleDES (CBC, PKCS7) of a string. The cipher text is written as hex so it can be stored
    /// as ASCII in the registry or in a file; decrypting gives back exactly the text encrypted.
    /// </summary>
    public static class Simple3Des {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_24_BYTES");
        private static byte[] iv = Encoding.ASCII.GetBytes("IV_PLACE");

        public static string SimpleTripleDesEncrypt(string data) {
            return SimpleTripleDesEncrypt(data, key, iv);
        }
        public static string SimpleTripleDesDecrypt(string data) {
            return SimpleTripleDesDecrypt(data, key, iv);
        }
        public static string SimpleTripleDesEncrypt(string data, string key24, string iv8) {
            return SimpleTripleDesEncrypt(data, Encoding.ASCII.GetBytes(key24), Encoding.ASCII.GetBytes(iv8));
        }
        public static string SimpleTripleDesDecrypt(string data, string key24, string iv8) {
            return SimpleTripleDesDecrypt(data, Encoding.ASCII.GetBytes(key24), Encoding.ASCII.GetBytes(iv8));
        }
        public static string SimpleTripleDesEncrypt(string data, byte[] key24, byte[] iv8) {
            // UTF-8, so non-ASCII text survives the round trip.
            byte[] inBuf = Encoding.UTF8.GetBytes(data);
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(key24, iv8)) {
                byte[] outBuf = encryptor.TransformFinalBlock(inBuf, 0, inBuf.Length);
                // BitConverter gives "0A-FF", and removing the dashes leaves two uppercase hex
                // digits per byte, so an 8-byte block becomes 16 characters.
                return BitConverter.ToString(outBuf).Replace("-", "");
            }
        }
        /// <summary>
        /// Text that is not our hex cipher text (corrupted or not encrypted) gives "".
        /// </summary>
        public static string SimpleTripleDesDecrypt(string data, byte[] key24, byte[] iv8) {
            string ret = "";
            try {
                data = data.Trim();
                // Two characters make one byte, and an odd trailing character is ignored, so "0AF"
                // yields one byte.
                byte[] inBuf = new byte[data.Length / 2];
                for (int i = 0; i < inBuf.Length; i++) {
                    inBuf[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
                }
                using (TripleDES des = TripleDES.Create())
                using (ICryptoTransform decryptor = des.CreateDecryptor(key24, iv8)) {
                    byte[] outBuf = decryptor.TransformFinalBlock(inBuf, 0, inBuf.Length);
                    ret = Encoding.UTF8.GetString(outBuf);
                }
            } catch (Exception ex) {
                // Non-hex characters, a cipher length that does not fit the block size or bad
                // padding all end up here, and ret stays empty.
                logger.Error("SimpleTripleDesDecrypt:" + ex.Message);
            }
            return ret;
        }
    }
}
