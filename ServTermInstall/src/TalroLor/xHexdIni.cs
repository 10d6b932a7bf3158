/*
 * Keeps an INI-style file in memory as a list of text lines, optionally passed through xSimple3Des
 * on read and write. ReadIni fills the list, IniReadValue and IniReadBool look up keys,
 * IniWriteValue and IniWriteBool edit the list, and WriteIni writes it back through a temporary
 * file. Edits exist only in memory until WriteIni runs; names match case-insensitively with
 * surrounding blanks ignored, and written values are always double-quoted.
 */
using System;
using System.Reflection;
using log4net;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TalroLor {
    public class xHexdIni {
        private static readonly ILog   logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Each entry is one line without its line ending; the list is replaced by ReadIni and
        /// edited in place by IniWriteValue.
        /// </summary>
        private IList<String>    lines = null;

        public xHexdIni () {
            lines = new List <String>();
        }
        public void Dump() {
            for (int i = 0; i < lines.Count; i++) {
                Console.WriteLine("{0}",lines[i]);
            }
            // Blocks until a key is pressed after printing.
            Console.ReadKey();
        }

        public bool isLoaded () {
            return lines.Count > 0;
        }
        public bool  ReadIni(string filename, bool decrypt)  {
            return ReadIni(filename, decrypt, 0);
        }
        /// <summary>
        /// type above 0 selects SimpleTripleDesDecrypt2 instead of SimpleTripleDesDecrypt when
        /// decrypt is set. A missing file still returns true with an empty list, so isLoaded or
        /// HasData is the way to tell; only an exception returns false.
        /// </summary>
        public bool  ReadIni(string filename, bool decrypt, int type)  {
            bool ret = false;
            lines.Clear();
            try {
                FileInfo fileInfo = new FileInfo(filename);

                if (fileInfo.Exists == true) {
                    int fileLengthl = (int) fileInfo.Length;
                    byte[] fBytes = new Byte[fileLengthl];
                    FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    BinaryReader binReader = new BinaryReader(fileStream);
                    binReader.Read(fBytes, 0, fileLengthl);
                    fileStream.Close();

                    string line;
                    if(decrypt) {
                        line = Encoding.ASCII.GetString(fBytes);
                        if (type > 0 ) line = xSimple3Des.SimpleTripleDesDecrypt2(line);
                        else line = xSimple3Des.SimpleTripleDesDecrypt(line);
                        // After decryption the text is turned back into Latin-1 bytes, one per
                        // char, so the splitting loop below works on the decrypted content.
                        fileLengthl = line.Length;
                        Array.Resize(ref fBytes, fileLengthl);
                        fBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(line);
                    }
                    StringBuilder sb = new StringBuilder(300);
                    sb.Length = 0;
                    for (int i = 0; i < fileLengthl; i++) {
                        // Each byte is cast straight to char (Latin-1), and WriteIni writes the
                        // chars back as Latin-1, so every byte round-trips.
                        char c = (char) fBytes[i];
                        if (c == '\r')  continue;
                        // A line ends at each '\n' and at the last byte, and '\r' is dropped, so
                        // "a\r\nb" gives "a" and "b", and a file ending in '\n' adds no empty last
                        // line.
                        if (c == '\n' || i+1 >= fileLengthl) {
                            if (c != '\n') sb.Append(c);
                            lines.Add(sb.ToString());
                            sb.Length = 0;
                        } else sb.Append(c);
                    }
                }
                ret = true;
            } catch (Exception ex) {
                logger.Error(ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// Joins the lines with CRLF, writes them to a ".$$$" file of the same base name (e.g.
        /// "cfg.ini" to "cfg.$$$"), then deletes the old file and moves the temporary one into its
        /// place; returns false if any file step throws.
        /// </summary>
        public bool WriteIni ( string fname, bool encrypt)  {
            bool ret = false;
            FileStream fileStream = null;
            BinaryWriter binWriter;
            int i;
            int l = 0;
            for (i = 0; i < lines.Count; i++) {
                l += lines[i].Length + 2;
            }
            StringBuilder sb = new StringBuilder(l);
            sb.Length = 0;
            for (i = 0; i < lines.Count; i++) {  //build content file contents as line
                sb.Append(lines[i]);
                sb.Append("\r\n");
            }
            string data = sb.ToString();
            string tname = fname;
            int xp = tname.LastIndexOf('.');   //create a temp name
            // A name with no extension gets ".$$$" appended, so the temp file is never the target.
            if (xp > 0) {
                tname = tname.Substring(0, xp) + ".$$$";
            } else tname += ".$$$";
            byte[] bytes = null;
            // Encrypted text is stored as ASCII bytes and plain text as Latin-1, matching how
            // ReadIni turns bytes into chars.
            if (encrypt) {
                data = xSimple3Des.SimpleTripleDesEncrypt(data);
                bytes = System.Text.Encoding.ASCII.GetBytes(data);
            }
            else {
                bytes = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(data);
            }
            try {
                fileStream = new FileStream(tname, FileMode.Create);
                binWriter = new BinaryWriter(fileStream);
                binWriter.Write(bytes);
                fileStream.Close();
                File.Delete(fname);		//remove old .ini file
                File.Move(tname,fname);  // rename temp file
                ret = true;
            } catch (Exception ex) {
                logger.Error(ex.Message);
            } finally {
                if (fileStream != null) fileStream.Close();
            }
            return ret;
        }
        public void IniWriteBool (string Section, string Key, bool val )  {
            IniWriteValue(Section, Key, val ? "TRUE" : "FALSE");
        }
        /// <summary>
        /// Within the first matching section it replaces the first line whose key matches, keeping
        /// that line's text up to '=' (e.g. port = "80" becomes port ="9100"). If the key is
        /// absent, it inserts the entry before the next header. A missing section is appended
        /// together with the entry at the end of the list.
        /// </summary>
        public void  IniWriteValue(string Section, string Key, string Value)  {
            int i;
            bool sectionFound = false;
            bool didInsert = false;

            int iv;
            // A key that parses as an integer is only logged; the write still goes ahead.
            if (Int32.TryParse(Key, out iv)) {
                logger.Debug("BAD KEY VALUE:" + Key);
            }

            for (i = 0; i < lines.Count; i++) {   //find first section
                if (!isSection(lines[i], Section)) continue;
                sectionFound = true;
                for (i++; i < lines.Count; i++) {
                    if (isSection(lines[i], "")) {
                        lines.Insert(i, Key.Trim()+"=\"" + Value + "\"");
                        didInsert = true;
                        break;
                    }
                    String s;
                    if ( (s=isKeyReplace(lines[i], Key,Value)) != null) {
                        lines[i] = s;
                        didInsert = true;
                        break;
                    }
                }
                break;
            }
            if (!didInsert) {
                // Reached when the section is missing, or when it is the last one and holds no
                // such key, so the key lands at the end either way.
                if (! sectionFound) lines.Add("[" + Section.Trim() + "]");
                lines.Add(Key.Trim() + "=\"" + Value + "\"");
            }
        }
        /// <summary>
        /// With an empty or all-blank section name, any line whose first non-blank char is '['
        /// counts as a header. Otherwise the name must follow '[' and optional blanks, and the next
        /// non-blank char must be ']', so "[ Main ]" matches "main" while "[Mainx]" does not match
        /// "Main".
        /// </summary>
        private bool  isSection(string line, string section) {
            bool ret = false;
            int l = line.Length;
            int s = section.Trim().Length;
            int i;
            char c = '\0';
            for (i = 0; i < l; i++) {
                c = line[i];
                if (c == ' ' || c == '\t') {
                    continue;
                }
                break;
            }
            if (c != '[') return false;
            i++;    //skip [
            if (s == 0) {
                ret = true;
            } else {
                for (; i < l; i++) {    //skip white space
                    c = line[i];
                    if (c == ' ' || c == '\t') {
                        continue;
                    }
                    break;
                }
                // A line too short to hold the name cannot match, which also keeps Substring in
                // range.
                if (i+s > l) return false;
                string rv = line.Substring(i, s).ToUpper();
                if (section.Trim().ToUpper() == rv) {
                    i += s;     //past section name
                    for (; i < l; i++) {
                        c = line[i];
                        if (c == ' ' || c == '\t') {
                            continue;
                        }
                        if (c == ']') ret = true;
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns the text between a leading quote and the next quote; without a closing quote, or
        /// with no leading quote, the string comes back unchanged.
        /// </summary>
        private string StripQuotes (string s) {
            if (s.Length > 0 && s[0]=='"') {
                StringBuilder sb = new StringBuilder();
                sb.Length = 0;
                for (int i = 1; i < s.Length; i++) {
                    char c = s[i];
                    if (c == '"') {
                        s = sb.ToString();
                        break;
                    }
                    sb.Append(c);
                }
            }
            return s;
        }
        /// <summary>
        /// Matches the key at the start of the line after blanks, then optional blanks and '='; on
        /// a match resStr gets the trimmed rest with quotes removed. The char after the key must be
        /// a blank or '=', so key "Port" does not match "Portal=1".
        /// </summary>
        private bool  isKey(string line, string key, ref string resStr) {
            bool ret = false;
            string su = key.Trim().ToUpper();
            int l = line.Length;
            int s = key.Trim().Length;
            int i = 0;
            char c;
            for (; i < l; i++) {
                c = line[i];
                if (c == ' ' || c == '\t') {
                    continue;
                }
                break;
            }
            if (i+s > l) return false;
            string rv = line.Substring(i, s).ToUpper();
            if (su == rv) {   //key found
                i += s;
                for (; i < l; i++) {    //skip white space
                    c = line[i];
                    if (c == ' ' || c == '\t') {
                        continue;
                    }
                    if (c == '=') {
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
        /// Same key test as isKey, but returns the line rebuilt with the new quoted value, or null
        /// when the line holds a different key.
        /// </summary>
        private string isKeyReplace(string line, string key, string value) {
            string ret=null;
            string su = key.Trim().ToUpper();
            int l = line.Length;
            int s = key.Trim().Length;
            int i = 0;
            char c;
            for (; i < l; i++) {
                c = line[i];
                if (c == ' ' || c == '\t') {
                    continue;
                }
                break;
            }
            if (i+s > l) return null;
            string rv = line.Substring(i, s).ToUpper();
            if (su == rv) {   //key found
                i += s;
                for (; i < l; i++) {    //skip white space
                    c = line[i];
                    if (c == ' ' || c == '\t') {
                        continue;
                    }
                    if (c == '=') {
                        i++;
                        ret = line.Substring(0,i) + "\"" + value + "\"";
                    }
                    break;
                }
            }
            return ret;
        }
        public bool  HasData()  {
            return lines.Count > 0;
        }

        public bool IniReadBool (string Section, String Key) {
            bool val = false;
            string s;
            s = IniReadValue(Section, Key);
            // The comparison is case-sensitive, so only "TRUE" as written by IniWriteBool reads as
            // true; "true" or "1" give false.
            if (s.Equals("TRUE")) val = true;
            return val;
        }

        /// <summary>
        /// Looks only in the first section whose header matches and stops at the next header;
        /// returns an empty string when the section or key is missing.
        /// </summary>
        public string  IniReadValue(string Section, string Key)  {
            int i;
            string returnStr="";

            //look for section and key
            for (i = 0; i < lines.Count; i++) {   //find first section
                if (!isSection(lines[i], Section)) continue;
                for (i++; i < lines.Count; i++) {
                    if (isSection(lines[i], "")) {
                        break;
                    }
                    if (isKey(lines[i], Key,ref returnStr )) {
                        break;
                    }
                }
                break;
            }
            return returnStr;
        }
    }
}
