/*
 * Stores configuration values in two named registry keys as Triple DES encrypted strings, and
 * copies one key's contents to and from a binary file. WriteKey wraps a value in fixed header and
 * end tags before encrypting it. ReadKey and IsExistKey decrypt a value and accept it only when
 * both tags are present; the Raw variants skip the wrapping. Passwords get a second layer: a
 * 24-character key and an 8-character IV are kept as one 32-character value in the second registry
 * key, and WritePass and ReadPass encrypt with them before going through WriteKey and ReadKey. The
 * file routines use their own fixed key and IV, and ReadRegKeysFromFile restores entries only when
 * the stored length totals match.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.IO;

using IxraNor;
using log4net;

using TalroLor;

namespace BralaVel
{
    public class GaltenixRegKey
    {
        /// <summary>
        /// Offset applied to the entry count in the file header: the writer stores count minus 12
        /// and the reader adds 12 back, so 20 subkeys are written as 8. GetHulaSvrKey also uses it
        /// as a minimum field length.
        /// </summary>
        private const int theCatch = 12;
        /// <summary>
        /// Registry key name used by every overload that takes no key name; regKeyName2 serves the
        /// D4 methods.
        /// </summary>
        private const string regKeyName = "45jb";
        /// <summary>
        /// WriteKey stores header + "," + value + "," + end before encrypting; ReadKey, ReadKeyRaw
        /// and IsExistKey reject any decrypted string that does not start with the header and end
        /// with the end tag.
        /// </summary>
        private const string regKeyHdg = "J^VF122$56{x";
        private const string regKeyEnd = "DK205r0$25*&";
        private const string regKeyName2 = "D48N114J";

        /// <summary>
        /// Subkey under the D4 key that holds the 24-character key and the 8-character IV joined
        /// into one value; GetD4KeyIv reads it and PutD4KeyIv writes it.
        /// </summary>
        protected const string k24iv8 = "KjhzqmAOmH11";

        public const string mysqlSubkey = "y&q$la135oqp";
        public const string posdbSubkey = "z*xq7)l4j5>3";

        #region IO section

        /// <summary>
        /// Key and IV used only by the file routines, 24 and 8 bytes as Triple DES requires;
        /// registry values go through the Simple3Des overloads that take no explicit key.
        /// </summary>
        static byte[] key01 = Encoding.ASCII.GetBytes("REPLACE_WITH_24CHAR_KEY!");
        static byte[] iv01 = Encoding.ASCII.GetBytes("IV_8BYTE");

        private static void WriteInt(BinaryWriter bw, int v)
        {
            bw.Write(v);
        }

        /// <summary>
        /// Reads an integer whose width comes from buf's length, not its contents. Every caller
        /// here passes BitConverter.GetBytes of an int, which is 4 bytes, so ReadInt32 is used; any
        /// width other than 2, 4 or 8 logs and yields 0 without consuming bytes.
        /// </summary>
        private static int ReadInt(BinaryReader br, byte[] buf)
        {
            int val = 0;
            if (buf.Length == 4)
                val = br.ReadInt32();
            else if (buf.Length == 2)
                val = br.ReadInt16();
            else if (buf.Length == 8)
                val = (int)br.ReadInt64();
            else
            {
                logger.Debug("ReadInt:Unknown size" + buf.Length);
                val = 0;
            }
            return val;
        }

        private static void WriteString(BinaryWriter bw, string v)
        {
            byte[] vb = Encoding.ASCII.GetBytes(v);
            bw.Write(vb);
        }

        /// <summary>
        /// Reads len raw bytes as ASCII; when len is below 1 it returns an empty string without
        /// reading.
        /// </summary>
        private static string ReadString(BinaryReader br, int len)
        {
            string val = "";

            if (len < 1)
                return val;
            byte[] vb = new byte[len];
            br.Read(vb, 0, len);
            val = Encoding.ASCII.GetString(vb, 0, len);
            return val;
        }

        /// <summary>
        /// Encrypts v with the file key and IV, then writes it as a length-prefixed block: a 4-byte
        /// count of the encrypted ASCII bytes, followed by the bytes. ReadStringDecrypted reads
        /// this same layout.
        /// </summary>
        private static void WriteStringEncrypted(BinaryWriter bw, string v)
        {
            string vv = Simple3Des.SimpleTripleDesEncrypt(v, key01, iv01);
            byte[] vb = Encoding.ASCII.GetBytes(vv);
            WriteInt(bw, vb.Length);
            bw.Write(vb);
        }

        /// <summary>
        /// Reads one block written by WriteStringEncrypted. The len argument is the plaintext
        /// length written before the block, and it is only tested for being negative; the block's
        /// own length prefix decides how many bytes are read.
        /// </summary>
        private static string ReadStringDecrypted(BinaryReader br, int len)
        {
            string val = "";

            // An empty string is still written as an encrypted block, which must be read past.
            if (len < 0)
                return val;
            int i = 0;
            byte[] buf = BitConverter.GetBytes(i);
            i = ReadInt(br, buf);
            byte[] vb = br.ReadBytes(i);
            string vv = Encoding.ASCII.GetString(vb, 0, i);
            val = Simple3Des.SimpleTripleDesDecrypt(vv, key01, iv01);
            return val;
        }

        /// <summary>
        /// Writes every subkey name of the default registry key, with its value, to filename,
        /// replacing any existing file. The layout is the count minus theCatch; then, for each
        /// entry, the index, the plaintext key length, the encrypted key block, the plaintext value
        /// length and the encrypted value block; then the sums of all key lengths and of all value
        /// lengths. Returns true only if SubKeys returned a list and every write succeeded; an
        /// exception is logged and gives false.
        /// </summary>
        public static bool WriteRegKeysToFile(string filename, bool doLog)
        {
            bool val = false;
            BinaryWriter bw = null;
            try
            {
                bw = new BinaryWriter(File.Open(filename, FileMode.Create));

                string[] subKeys = GaltenixRegKey.SubKeys();
                if (subKeys != null)
                {
                    int cnt = subKeys.Length;
                    WriteInt(bw, cnt - theCatch);

                    int tot1 = 0;
                    int tot2 = 0;

                    for (int i = 0; i < cnt; i++)
                    {
                        string v = RegAccess.GetRaw(subKeys[i]);

                        // The index lets the reader detect entries that are out of step:
                        // ReadRegKeysFromFile stops as soon as a stored index differs from its
                        // loop counter.
                        WriteInt(bw, i);

                        WriteInt(bw, subKeys[i].Length);
                        // The totals sum plaintext lengths, so the reader can compare them with
                        // the lengths of the strings it decrypts.
                        tot1 += subKeys[i].Length;
                        WriteStringEncrypted(bw, subKeys[i]);

                        WriteInt(bw, v.Length);
                        tot2 += v.Length;
                        WriteStringEncrypted(bw, v);

                        if (doLog)
                            logger.Debug(string.Format("{0,2} {1} {2}={3}", i, subKeys[i], v.Length, v));
                    }
                    WriteInt(bw, tot1);
                    WriteInt(bw, tot2);
                    val = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("WRK2F:" + ex.Message, ex);
            }
            finally
            {
                // Closing the writer also closes the file stream, so the file is released even
                // after an exception.
                if (bw != null)
                    bw.Close();
            }
            return val;
        }

        /// <summary>
        /// Reads a file in the layout of WriteRegKeysToFile. A missing file returns false without
        /// opening anything. Entries are first collected into arrays, and the registry is written
        /// only after the stored totals equal the sums of the decrypted lengths. With toReg false
        /// the method only checks the file.
        /// </summary>
        public static bool ReadRegKeysFromFile(string filename, bool toReg, bool doLog)
        {
            bool val = false;
            BinaryReader br = null;

            try
            {
                FileInfo fi = new FileInfo(filename);
                if (!fi.Exists)
                    return val;

                br = new BinaryReader(File.Open(filename, FileMode.Open));

                int cnt = 0;
                byte[] buf = BitConverter.GetBytes(cnt);
                // Undoes the writer's offset: a stored 8 becomes 20 entries. A negative result
                // makes the array allocation throw; the exception is logged and false is returned.
                cnt = ReadInt(br, buf) + theCatch;

                string[] vals = new string[cnt];
                string[] keys = new string[cnt];

                int tot1 = 0;
                int tot2 = 0;

                int j = 0;
                int j2;
                int len;
                string str;

                for (; j < cnt; j++)
                {
                    j2 = ReadInt(br, buf);
                    // A mismatched index ends the loop early; the next two ints read are then
                    // treated as the totals.
                    if (j2 != j)
                        break;

                    len = ReadInt(br, buf);
                    str = ReadStringDecrypted(br, len);
                    if (doLog)
                        logger.Debug(string.Format("Key={0} {1} {2}", len, str.Length, str));

                    tot1 += str.Length;
                    keys[j] = str;

                    len = ReadInt(br, buf);
                    str = ReadStringDecrypted(br, len);
                    vals[j] = str;
                    if (doLog)
                        logger.Debug(string.Format("Key={0} {1} {2}", len, str.Length, str));

                    tot2 += str.Length;
                }
                int t1 = ReadInt(br, buf);
                int t2 = ReadInt(br, buf);

                // Both totals must match the decrypted lengths; for example, two keys of 3 and 5
                // characters are written with a key total of 8, and their decrypted strings must
                // also sum to 8.
                if (t1 == tot1 && t2 == tot2)
                {
                    if (doLog)
                        logger.Debug(string.Format("{0} {1} {2} {3}", t1, tot1, t2, tot2));

                    if (toReg)
                    {
                        // WriteKeyRaw re-encrypts each value with the default Simple3Des key and
                        // stores it under the default key without adding tags.
                        for (j = 0; j < cnt; j++)
                            GaltenixRegKey.WriteKeyRaw(keys[j], vals[j]);
                    }
                    val = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("RRKFF:" + ex.Message, ex);
            }
            finally
            {
                if (br != null)
                    br.Close();
            }
            return val;
        }
        #endregion

        #region REGISTRY Access old 45JB key
        public static bool IsExistKey(string subkey)
        {
            return IsExistKey(regKeyName, subkey);
        }

        /// <summary>
        /// Tests whether the subkey holds a value that decrypts to a tagged string. A stored value
        /// of 5 characters or fewer counts as absent, and any exception is logged and yields false.
        /// </summary>
        public static bool IsExistKey(string _regKeyName, string subkey)
        {
            bool val = false;
            try
            {
                RegKey regKey = new RegKey(_regKeyName);
                string str = regKey.Read(subkey);
                if (str != null && str.Length > 5)
                {
                    string str2 = Simple3Des.SimpleTripleDesDecrypt(str);

                    if (str2.StartsWith(regKeyHdg) && str2.EndsWith(regKeyEnd))
                        val = true;
                    else
                        logger.Debug("* RegKey corrupted *" + subkey);
                }
            }
            catch (Exception ex)
            {
                logger.Debug("Crash GaltenixRegKey.IsExistKey:" + ex.Message);
            }
            return val;
        }

        //1 = no key
        //0 = key ok
        //-1 = key tampered
        public static int ReadKeyRaw(string key, out string val)
        {
            return ReadKeyRaw(regKeyName, key, out val);
        }

        public static int ReadKey(string key, out string val)
        {
            return ReadKey(regKeyName, key, out val);
        }

        /// <summary>
        /// Returns 1 when the subkey is missing or its stored text is 5 characters or shorter, -1
        /// when the decrypted text lacks either tag, and 0 with the unwrapped value otherwise; val
        /// is empty unless 0 is returned. Exceptions from RegKey or from decryption are not caught
        /// here.
        /// </summary>
        public static int ReadKey(string _regKeyName, string key, out string val)
        {
            int ret = -1;
            RegKey regKey = new RegKey(_regKeyName);
            val = "";

            string str = regKey.Read(key);
            if (str != null && str.Length > 5)
            {
                string str2 = Simple3Des.SimpleTripleDesDecrypt(str);
                if (!str2.StartsWith(regKeyHdg) || !str2.EndsWith(regKeyEnd))
                {
                    logger.Debug("The keytag is corrupted");
                }
                else
                {
                    // Strips the header, the end tag and the two commas. For the value "abc" the
                    // decrypted text has 12+1+3+1+12 = 29 characters, so the substring starts at
                    // 13 with length 29-12-12-2 = 3.
                    val = str2.Substring(regKeyHdg.Length + 1, str2.Length - regKeyHdg.Length - regKeyEnd.Length - 2);
                    ret = 0;
                }
            }
            else
            {
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// Same checks and return codes as ReadKey, but val receives the whole decrypted text,
        /// including both tags and commas.
        /// </summary>
        public static int ReadKeyRaw(string _regKeyName, string key, out string val)
        {
            int ret = -1;
            RegKey regKey = new RegKey(_regKeyName);
            val = "";

            string str = regKey.Read(key);
            if (str != null && str.Length > 5)
            {
                string str2 = Simple3Des.SimpleTripleDesDecrypt(str);
                if (!str2.StartsWith(regKeyHdg) || !str2.EndsWith(regKeyEnd))
                {
                    logger.Debug("The keytag is corrupted");
                }
                else
                {
                    val = str2;
                    ret = 0;
                }
            }
            else
            {
                ret = 1;
            }
            return ret;
        }

        public static int WriteKey(string key, string val)
        {
            return WriteKey(regKeyName, key, val);
        }

        /// <summary>
        /// Returns 0 once RegKey.Write returns; exceptions are not caught.
        /// </summary>
        public static int WriteKey(string _regKeyName, string key, string val)
        {
            int ret = -1;

            RegKey regKey = new RegKey(_regKeyName);

            string str = Simple3Des.SimpleTripleDesEncrypt(regKeyHdg + "," + val + "," + regKeyEnd);

            regKey.Write(key, str);
            ret = 0;
            return ret;
        }

        public static int WriteKeyRaw(string key, string val)
        {
            return WriteKeyRaw(regKeyName, key, val);
        }

        /// <summary>
        /// Encrypts val without the tags, so ReadKey and IsExistKey accept the result only if val
        /// itself already starts with the header and ends with the end tag.
        /// </summary>
        public static int WriteKeyRaw(string _regKeyName, string key, string val)
        {
            int ret = -1;

            RegKey regKey = new RegKey(_regKeyName);

            string str = Simple3Des.SimpleTripleDesEncrypt(val);

            regKey.Write(key, str);
            ret = 0;
            return ret;
        }

        public static bool Check(string key)
        {
            return Check(regKeyName, key);
        }

        /// <summary>
        /// Delegates to RegKey.CheckKey; unlike IsExistKey, it does no decryption and no tag test.
        /// </summary>
        public static bool Check(string _regKeyName, string key)
        {
            RegKey regKey = new RegKey(_regKeyName);
            return regKey.CheckKey(key);
        }

        public static int DelKey(string key)
        {
            return DelKey(regKeyName, key);
        }

        public static int DelKey(string _regKeyName, string key)
        {
            int ret = -1;
            RegKey regKey = new RegKey(_regKeyName);
            regKey.DeleteKey(key);
            ret = 0;
            return ret;
        }

        public static int DelKeys()
        {
            return DelKeys(regKeyName);
        }

        /// <summary>
        /// Removes the named key together with all its subkeys through DeleteSubKeyTree.
        /// </summary>
        public static int DelKeys(string _regKeyName)
        {
            int ret = -1;
            RegKey regKey = new RegKey(_regKeyName);
            regKey.DeleteSubKeyTree();
            ret = 0;
            return ret;
        }

        public static string[] SubKeys()
        {
            return SubKeys(regKeyName);
        }

        /// <summary>
        /// Returns whatever RegKey.SubKeysOf returns; WriteRegKeysToFile treats null as nothing to
        /// write.
        /// </summary>
        public static string[] SubKeys(string _regKeyName)
        {
            string[] val = null;
            RegKey regKey = new RegKey(_regKeyName);
            val = regKey.SubKeysOf();
            return val;
        }

        /// <summary>
        /// The D4 methods perform the same operations on regKeyName2 instead of the default key.
        /// </summary>
        public static bool IsExistD4Key(string subkey)
        {
            return IsExistKey(regKeyName2, subkey);
        }

        public static int ReadD4Key(string key, out string val)
        {
            return ReadKey(regKeyName2, key, out val);
        }

        public static int WriteD4Key(string key, string val)
        {
            return WriteKey(regKeyName2, key, val);
        }

        public static int DelD4Key(string key)
        {
            return DelKey(regKeyName2, key);
        }

        public static int DelD4Keys()
        {
            return DelKeys(regKeyName2);
        }

        public static string[] SubD4Keys()
        {
            return SubKeys(regKeyName2);
        }
        #endregion
        #region REGISTRY Access New D4 encrypted key

        /// <summary>
        /// Encrypts pass with the D4 key and IV, then stores it through WriteKey, which wraps it
        /// and encrypts it again under the default key. Returns -1 without writing when no valid
        /// key and IV are stored.
        /// </summary>
        public static int WritePass(string key, string pass)
        {
            int ret = -1;
            string key24;
            string iv8;

            if (GetD4KeyIv(out key24, out iv8))
            {
                string enc = Simple3Des.SimpleTripleDesEncrypt(pass, key24, iv8);
                ret = GaltenixRegKey.WriteKey(key, enc);
            }
            return ret;
        }


        /// <summary>
        /// Reverses WritePass: it unwraps the value through ReadKey, then decrypts it with the D4
        /// key and IV. Returns an empty string when the key and IV or the entry are missing, or
        /// when the entry fails the tag check.
        /// </summary>
        public static string ReadPass(string key)
        {
            string ret = "";
            string key24, iv8;

            if (GaltenixRegKey.GetD4KeyIv(out key24, out iv8))
            {
                string val;
                if (GaltenixRegKey.ReadKey(key, out val) == 0)
                {
                    ret = Simple3Des.SimpleTripleDesDecrypt(val, key24, iv8);
                }
            }
            return ret;
        }
        #endregion
        #region  Read /Write Access System Keys

        /// <summary>
        /// Succeeds only when the stored value is exactly 32 characters long: the first 24 become
        /// the key and the last 8 the IV. On any failure both outputs are empty.
        /// </summary>
        public static bool GetD4KeyIv(out string key24, out string iv8)
        {
            bool ret = false;
            key24 = iv8 = "";
            string val;
            if (ReadD4Key(k24iv8, out val) == 0)
            {
                if (val.Length == 32)
                {
                    key24 = val.Substring(0, 24);
                    iv8 = val.Substring(24, 8);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Stores key and IV as one 32-character value. Lengths other than 24 and 8 are refused,
        /// and false is returned without writing.
        /// </summary>
        public static bool PutD4KeyIv(string key24, string iv8)
        {
            bool ret = false;
            if (key24.Length == 24 && iv8.Length == 8)
            {
                string d4Key = key24 + iv8;

                if (WriteD4Key(k24iv8, d4Key) == 0)
                {
                    ret = true;
                }
                else
                {
                    key24 = iv8 = "";
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds n random characters from a cryptographic generator, drawing one byte at a time
        /// and discarding bytes until n have been accepted. Accepted bytes lie in 33 to 125,
        /// printable ASCII without space, minus the nine characters listed below. Byte 65 gives
        /// 'A', while 34 ('"') or 200 is discarded. An n of zero or less returns an empty string.
        /// </summary>
        public static string GenerateNCharString(int n)
        {
            StringBuilder sb = new StringBuilder(n);
            int i;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] rb = new byte[1];
                for (i = 0; i < n;)
                {
                    rng.GetBytes(rb);
                    int c = rb[0];
                    if (c < 33 || c >= 126)
                        continue;
                    char ch = (char)c;
                    switch (ch)
                    {
                        case '"': case '\'': case '`': case '~':
                        case '#': case '%': case '\\': case '/':
                        case '&':
                            continue;
                    }
                    i++;
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// As a field initializer, GetCurrentMethod returns the type initializer, so DeclaringType
        /// resolves to this class.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Ensures a key and IV exist. A valid stored pair is kept; otherwise 24 and 8 random
        /// characters are generated, stored and read back. A failed read-back throws, so the method
        /// either returns true or throws.
        /// </summary>
        private static bool GenerateD4KeyIv(out string key24, out string iv8)
        {
            bool ret = false;

            if (!GetD4KeyIv(out key24, out iv8))
            {
                key24 = GenerateNCharString(24);
                iv8 = GenerateNCharString(8);
                PutD4KeyIv(key24, iv8);
                if (!GetD4KeyIv(out key24, out iv8))
                {
                    throw new Exception("Error generating syskeys");
                }
                ret = true;
            }
            else
                ret = true;

            return ret;
        }
        #endregion
        #region hula server key stuff

        /// <summary>
        /// Reads the unwrapped default-key value under a fixed subkey, splits it on ',' and '=',
        /// and requires at least 10 fields. Field 8 must start with the tag in any letter case and
        /// be longer than theCatch; its last 7 characters are returned. For "HULA-ABCDEFGH123" (16
        /// characters) the result is "EFGH123".
        /// </summary>
        protected static string GetHulaSvrKey()
        {

            string skey = "1#:HU_SERV";
            string sval = "";

            if (GaltenixRegKey.ReadKey(skey, out sval) == 0)
            {
                char[] ch = new char[] { ',', '=' };

                string[] sarr = sval.Split(ch);
                if (sarr != null && sarr.Length > 9)
                {
                    string sv = sarr[8];
                    string tag = "HULA";
                    int vlen = 7;

                    if (sv.ToUpper().StartsWith(tag) && sv.Length > theCatch)
                    {
                        sval = sv.Substring(sv.Length - vlen);
                    }
                    else
                        sval = null;
                }
                else
                    sval = null;
            }
            // Only the field checks set null, and those cases fall back to the default. When
            // ReadKey fails, sval stays empty and an empty string is returned.
            if (sval == null)
                sval = "DEFAULT_SERVER_KEY";

            return sval;
        }

        /// <summary>
        /// Wraps the server key in a fixed prefix and suffix; an empty server key gives an empty
        /// password.
        /// </summary>
        public static string GenerateSqlPass()
        {
            string pp1 = GetHulaSvrKey();
            if (pp1 == null || pp1.Length < 1)
                pp1 = "";
            else
            {
                pp1 = "LqS" + pp1 + "Ym";
            }

            return pp1;
        }

        /// <summary>
        /// Same as GenerateSqlPass, with a different fixed prefix and suffix.
        /// </summary>
        public static string GeneratePosDbPass()
        {
            string pp1 = GetHulaSvrKey();
            if (pp1 == null || pp1.Length < 1)
                pp1 = "";
            else
            {
                pp1 = "VeeD" + pp1 + "s0p";
            }

            return pp1;
        }
        #endregion
    }
}
