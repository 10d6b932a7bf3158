/*
 * Gives two stores for settings. RegAccess maps named key constants and numeric software codes
 * onto BralaVel.GaltenixRegKey calls, and forms per-terminal keys from a terminal and a software
 * name. HexdIni keeps an INI file in memory as a list of lines. ReadIni loads the file and can
 * decrypt it first. IniReadValue and IniWriteValue search and edit that list, and only WriteIni
 * stores it again, through a temporary file. If ReadIni is skipped before editing, WriteIni
 * replaces the file with only the lines added since construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using TalroLor;
using log4net;

namespace IxraNor
{
    /// <summary>
    /// Static wrappers that pass keys and values to BralaVel.GaltenixRegKey and return its results
    /// and status codes unchanged.
    /// </summary>
    public class RegAccess
    {
        // these keys are set using Put(key,content)
        public const string GaltenixId = "AltId";
        public const string Flags0 = "Flags0";
        public const string SerialNo = "SerlNo";
        public const string NTerms = "NTrms";
        public const string LastAccess = "LstXsCk";
        public const string ApiKey = "ApiKey";

        // this key is accessed via the Get(key) fn
        public const string MyLocnId = "LocnId";
        public const string InstallUser = "InstallUser";
        public const string MyLocnName = "LocNam";

        // this key is set/accessed using XXX(term,key,content) where
        // term is terminal 'registered' to a location i.e. "1", "2", "3"
        // XXX can be PutTermData/GetTermData
        public const string HulaSvrSoft = "HU_SERV";    // id9
        public const string CCA_Mercury = "HU_C_C_A_Merc";  // id15
        public const string CCA_VitalTSYS = "HU_C_C_A_Vital";   // id10
        public const string CCA_Heartland = "HU_C_C_A_Heart";   // id16
        public const string WPOSSoft = "HU_POS";    // id1
        public const string Modules = "HU_MODLS";
        public const string CCA_Config = "HU_C_C_A_conf";   // no id

        public const string SQLRootPass = "SR_ONE";
        public const string POSDbPass = "POS_ONE";
        public const string SQLKey = "SR_TWO";
        public const string OldSqlRootPass = "SR_ZERO";

        /// <summary>
        /// Matches case-insensitively and returns any code it does not know as it came in. For
        /// example, "ID9" becomes "HU_SERV" and "id2" stays "id2". A null argument throws at
        /// ToLower.
        /// </summary>
        protected static string xlatSoftwareTypeStr(string softwareTypeStr)
        {
            string ret = softwareTypeStr;
            switch (softwareTypeStr.ToLower())
            {
                case "id1":
                    ret = WPOSSoft;
                    break;
                case "id9":
                    ret = HulaSvrSoft;
                    break;
                case "id15":
                    ret = CCA_Mercury;
                    break;
                case "id10":
                    ret = CCA_VitalTSYS;
                    break;
                case "id16":
                    ret = CCA_Heartland;
                    break;
            }
            return ret;
        }
        public static string RegKeyEquivalent(string moduleName)
        {
            string ret = xlatSoftwareTypeStr(moduleName);
            return ret;
        }

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Get and GetRaw differ only in which reader fills the out string that they return.
        /// </summary>
        public static string Get(string key)
        {
            string stat;
            BralaVel.GaltenixRegKey.ReadKey(key, out stat);
            return stat;
        }
        public static string GetRaw(string key)
        {
            string stat;
            BralaVel.GaltenixRegKey.ReadKeyRaw(key, out stat);
            return stat;
        }
        public static int Put(string key, string val)
        {
            int stat = BralaVel.GaltenixRegKey.WriteKey(key, val);
            return stat;
        }
        public static bool Check(string key)
        {
            bool stat = BralaVel.GaltenixRegKey.Check(key);
            return stat;
        }

        /// <summary>
        /// The key is the trimmed terminal, then "#:", then the translated software name. For
        /// example, term " 2 " with "id15" gives "2#:HU_C_C_A_Merc". PutTermData builds the same
        /// key, so data written for a pair can be read back with the same arguments.
        /// </summary>
        public static string GetTermData(string term, string software)
        {
            string tkey = term.Trim() + "#:" + xlatSoftwareTypeStr(software);
            string stat;
            BralaVel.GaltenixRegKey.ReadKey(tkey, out stat);
            return stat;
        }
        public static int PutTermData(string term, string software, string softLicenseData)
        {
            string tkey = term.Trim() + "#:" + xlatSoftwareTypeStr(software);
            int stat = BralaVel.GaltenixRegKey.WriteKey(tkey, softLicenseData);
            return stat;
        }
        public static void DeleteKey(string key)
        {
            BralaVel.GaltenixRegKey.DelKey(key);
        }
    }

    public class HexdIni
    {
        // replaces IniFile in a Hulafile environment
        // always strips quotes
        // ReadValue returns a string regardless of quotes or not
        // WriteValue turns all into quoted strings
        // bool ReadIni(bool decrypt)	// when reading from Hulafile, this should be false
        // bool WriteIni(bool encrypt)	// if encrypt=true, file contents will be encrypted

        private System.Collections.Generic.IList<string> lines = null;
        /// <summary>
        /// CheckDir turns forward slashes into backslashes. While it is null, ReadIni and WriteIni
        /// return false at once and change nothing.
        /// </summary>
        private string filename = null;

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The directory part of the path is created here, before any read or write, so an
        /// unwritable path can make the constructor throw.
        /// </summary>
        public HexdIni(string _filename)
        {
            lines = new System.Collections.Generic.List<string>();
            filename = _filename;
            CheckDir();
        }
        /// <summary>
        /// Waits for a key press after listing the lines, so it suits only an interactive console.
        /// </summary>
        public void Dump()
        {
            for (int i = 0; i < lines.Count; i++)
            {
                Console.WriteLine("{0}:{1}", i + 1, lines[i]);
            }
            Console.ReadKey();
        }
        /// <summary>
        /// A file that exists but is empty reports false, just as a missing file does.
        /// </summary>
        public bool isLoaded() { return lines.Count > 0; }
        /// <summary>
        /// For "C:/cfg/app.ini" the name becomes "C:\cfg\app.ini" and "C:\cfg" is created if
        /// absent. A name with no backslash, or with its only one at index 0, creates nothing.
        /// </summary>
        private void CheckDir()
        {
            int idx;
            if (filename == null) return;
            filename = filename.Replace('/', '\\');

            idx = filename.LastIndexOf('\\');
            if (idx > 0)
            {
                string dirname = filename.Substring(0, idx);
                if (!Directory.Exists(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }
            }
        }
        /// <summary>
        /// Clears the list before loading. A missing file still returns true, with no lines. Any
        /// exception is logged and gives false, and the list keeps whatever was parsed before the
        /// failure.
        /// </summary>
        public bool ReadIni(bool decrypt)
        {
            bool ret = false;
            string tstr = "";
            if (filename == null) return ret;

            lines.Clear();
            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                if (fileInfo.Exists)
                {
                    int fileLen = (int)fileInfo.Length;
                    byte[] buffer = new byte[fileLen];
                    FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    br.Read(buffer, 0, fileLen);
                    fs.Close();

                    if (decrypt)
                    {
                        // Encrypted files are read as ASCII text, decrypted, then turned back into
                        // bytes one per character (Latin-1), as WriteIni writes them.
                        tstr = Encoding.ASCII.GetString(buffer);
                        tstr = Simple3Des.SimpleTripleDesDecrypt(tstr);

                        // The split loop below then runs over the decrypted characters rather than
                        // the raw file length.
                        fileLen = tstr.Length;
                        Array.Resize<byte>(ref buffer, fileLen);
                        buffer = Encoding.GetEncoding("iso-8859-1").GetBytes(tstr);
                    }

                    // Each byte becomes one char. '\r' is dropped anywhere, '\n' closes a line,
                    // and the last byte closes a final line that has no newline. For example,
                    // "a=1\r\nb=2" gives "a=1" and "b=2". "a=1\r\n" gives only "a=1", with no
                    // empty trailing line.
                    StringBuilder lineBuilder = new StringBuilder(300);
                    lineBuilder.Length = 0;
                    for (int i = 0; i < fileLen; i++)
                    {
                        char ch = (char)buffer[i];
                        if (ch == '\r') continue;
                        if (ch == '\n' || i + 1 >= fileLen)
                        {
                            if (ch != '\n') lineBuilder.Append(ch);
                            lines.Add(lineBuilder.ToString());
                            lineBuilder.Length = 0;
                            continue;
                        }
                        lineBuilder.Append(ch);
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

            return ret;
        }
        /// <summary>
        /// Joins the lines with CRLF and writes them to a file beside the target whose extension is
        /// replaced by ".$$$". It then deletes the target and renames the temporary file over it.
        /// For example, "C:\x\cfg.ini" is written as "C:\x\cfg.$$$". The stage value in the error
        /// log tells how far it got.
        /// </summary>
        public bool WriteIni(bool encrypt)
        {
            bool ret = false;
            if (filename == null) return ret;

            FileStream fs = null;

            int i;
            int nbytes = 0;
            int stage = 0;

            try
            {
                for (i = 0; i < lines.Count; i++)
                {
                    // The total only sizes the StringBuilder, and two is added for each CRLF.
                    nbytes += lines[i].Length + 2;  // newline +\r
                }
                stage = 10;

                StringBuilder lineBuilder = new StringBuilder(nbytes);
                lineBuilder.Length = 0;
                for (i = 0; i < lines.Count; i++)
                {
                    lineBuilder.Append(lines[i]); lineBuilder.Append("\r\n");
                }
                stage = 30;

                string result = lineBuilder.ToString();
                string outfilename = filename;
                i = outfilename.LastIndexOf('.');
                if (i > 0)
                {
                    outfilename = outfilename.Substring(0, i) + ".$$$";
                }
                else
                {
                    outfilename = outfilename + ".$$$";
                }
                stage = 40;

                byte[] buf = null;
                if (encrypt)
                {
                    result = Simple3Des.SimpleTripleDesEncrypt(result);
                    buf = Encoding.ASCII.GetBytes(result);
                }
                else
                {
                    buf = Encoding.GetEncoding("iso-8859-1").GetBytes(result);
                }

                // Debug logging happens only when the name, from its third character on, starts
                // with "DEVELOP" in any case. "C:DEVELOP.INI" qualifies, but "C:\DEVELOP\a.ini"
                // does not, because its third character is a backslash.
                bool debgFile = false;
                string fnamePart;
                if (filename.Length > 2)
                {
                    fnamePart = filename.Substring(2);
                    if (fnamePart.StartsWith("DEVELOP", StringComparison.OrdinalIgnoreCase))
                    {
                        debgFile = true;
                    }
                }
                stage = 50;

                if (debgFile) logger.Debug("WriteIni:" + outfilename + " " + filename);

                fs = new FileStream(outfilename, FileMode.Create);
                stage = 60;
                BinaryWriter br = new BinaryWriter(fs);
                br.Write(buf);
                fs.Close();
                stage = 70;

                // File.Delete does nothing when the file is absent, so a first write also works.
                // The delete must come first because File.Move fails if the destination exists.
                // Between the two steps only the ".$$$" copy holds the data.
                File.Delete(filename);
                stage = 80;
                if (debgFile) logger.Debug("WriteIni: Moving " + outfilename + " to " + filename);
                System.IO.File.Move(outfilename,filename);

                ret = true;
            }
            catch (Exception ex)
            {
                logger.Error("CRASH:WriteINI:s=" + stage.ToString() + ":" + ex.Message);
            }
            finally
            {
                // Closes the stream if an exception came after it was opened. A second Close on a
                // stream that is already closed has no effect.
                if (fs != null) fs.Close();
            }
            return ret;
        }
        /// <summary>
        /// Edits only the in-memory lines, and the change is stored only when WriteIni runs. The
        /// value is always stored in quotes as given, so a quote inside it cuts the value short
        /// when read back.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            int i;
            bool secNameFound = false;
            bool valSet = false;
            int tstInt;
            // A numeric key is only logged, and the write still goes ahead.
            if (Int32.TryParse(Key, out tstInt)) {
                logger.Debug("BAD KEY VALUE:" + Key);
            }
            for(i=0;i<lines.Count;i++) {
                if(!isSection(lines[i],Section)) continue;
                secNameFound = true;
                // Skips the header so the scan starts at the section's first entry.
                i++;
                for(;i<lines.Count;i++) {
                    // The next header ends the section, so a new key goes in just before it and
                    // stays inside the section.
                    if(isSection(lines[i],"")) {
                        lines.Insert(i,Key.Trim() + "=\"" + Value + "\"");
                        valSet = true;
                        break;
                    }
                    string tstr = isKeyReplace(lines[i],Key,Value);
                    if(tstr != null) {
                        lines[i] = tstr;
                        valSet = true;
                        break;
                    }
                }
                // Only the first matching section is searched. If it is the last section and lacks
                // the key, the key is appended at the end of the list below, which is still inside
                // that section.
                break;
            }
            if(!valSet) {
                // If the section is missing, its header is appended and the key goes under it at
                // the end of the file.
                if(!secNameFound) lines.Add("[" + Section.Trim() + "]");
                lines.Add(Key.Trim() + "=\"" + Value + "\"");
            }
        }
        /// <summary>
        /// Matches a header case-insensitively, with blanks allowed before '[', around the name and
        /// before ']'. For example, "  [ Net ]" matches "net". An empty section name matches any
        /// line whose first non-blank character is '['.
        /// </summary>
        private bool isSection(string line,string section)
        {
            bool ret = false;
            int lineLen = line.Length;
            int secNameLen = section.Trim().Length;
            int i; char ch = '\0';
            for(i=0;i<lineLen;i++) {
                ch = line[i];
                if(ch == ' ' || ch == '\t') continue;
                break;
            }
            // An empty or all-blank line never reaches '[' here, so it returns false.
            if(ch != '[') return ret;

            i++;
            if(secNameLen == 0) {
                ret = true; return ret;
            }
            for(;i<lineLen;i++) {
                ch = line[i];
                if(ch == ' ' || ch == '\t') continue;
                break;
            }
            // Stops before Substring would run past the end of a line that is too short.
            if(i+secNameLen > lineLen) return ret;

            string tstr = line.Substring(i,secNameLen).ToUpper();
            if(section.Trim().ToUpper() == tstr) {
                i += secNameLen;
                for(;i<lineLen;i++) {
                    ch = line[i];
                    if(ch == ' ' || ch == '\t') continue;
                    if(ch == ']') ret = true;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// When the text opens with a quote, returns what lies between it and the next quote and
        /// drops anything after, such as a trailing comment. For example, "\"abc\" ;x" gives "abc".
        /// With no closing quote, "\"abc" comes back unchanged, leading quote included. Unquoted
        /// text is returned whole.
        /// </summary>
        private string StripQuotes(string s) {
            if(s.Length > 0 && s[0] == '\"') {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Length = 0;
                for(int i=1;i<s.Length;i++) {
                    char ch = s[i];
                    if(ch == '\"') {
                        s = strBuilder.ToString();
                        break;
                    }
                    strBuilder.Append(ch);
                }
            }
            return s;
        }
        /// <summary>
        /// resStr is set only on a match. The text after '=' is trimmed, then unquoted.
        /// </summary>
        private bool isKey(string line,string key,ref string resStr) {
            bool ret;
            string ukey = key.Trim().ToUpper();
            int lineLen = line.Length;
            int keyLen = key.Trim().Length;
            int i; char ch = '\0';
            ret = false;
            for(i=0;i<lineLen;i++) {
                ch = line[i];
                if(ch == ' ' || ch == '\t') continue;
                break;
            }
            if(i+keyLen > lineLen) return ret;
            
            // The key is compared as a prefix, so "Port" fits the start of "Port2="; such a line is
            // still no match, because only blanks may come between the key and '='.
            if(line.Substring(i,keyLen).ToUpper() == ukey) {
                i += keyLen;
                for(;i<lineLen;i++) {
                    ch = line[i];
                    if(ch == ' ' || ch == '\t') continue;
                    if(ch == '=') {
                        ret = true;
                        i++;
                        resStr = StripQuotes(line.Substring(i).Trim());
                    }
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Keeps the line up to and including '=' as it stands, with its spacing and key case, and
        /// replaces the rest with the quoted value. For example, "  Port = 80 ;c" with value "90"
        /// becomes "  Port =\"90\"". It returns null when the line does not hold this key.
        /// </summary>
        private string isKeyReplace(string line,string key,string value) {
            string ret = null;
            string ukey = key.Trim().ToUpper();
            int lineLen = line.Length;
            int keyLen = key.Trim().Length;
            int i; char ch = '\0';
            for(i=0;i<lineLen;i++) {
                ch = line[i];
                if(ch == ' ' || ch == '\t') continue;
                break;
            }
            if(i+keyLen > lineLen) return ret;
            
            if(line.Substring(i,keyLen).ToUpper() == ukey) {
                i += keyLen;
                for(;i<lineLen;i++) {
                    ch = line[i];
                    if(ch == ' ' || ch == '\t') continue;
                    if(ch == '=') {
                        i++;
                        ret = line.Substring(0,i) + "\"" + value + "\"";
                    }
                    break;
                }
            }
            return ret;
        }
/// <summary>
/// Returns an empty string if the section or key is absent. Only the first matching section is
/// searched, and the first matching key inside it wins.
/// </summary>
public string IniReadValue(string Section, string Key) 
        {
            int i;
            string value = "";
            for(i=0;i<lines.Count;i++) {
                if(!isSection(lines[i],Section)) continue;
                i++;
                for(;i<lines.Count;i++) {
                    if(isSection(lines[i],"")) break;
                    if(isKey(lines[i],Key,ref value)) break;
                }
                break;
            }
            return value;
        }
    }
}
