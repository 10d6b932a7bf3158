using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TalroLor {
    /// <summary>
    /// Holds a settings file as a list of raw lines so edits keep the original order, spacing and
    /// comments of every line not touched.
    /// </summary>
    public class GenericIni {
        protected string fname;
        public IList<String> list;
        /// <summary>
        /// Set by the Get and Set lookups to the index of the header that ended the matched
        /// section, or -1 when the section ran to the end of the file or was never found.
        /// </summary>
        public int newSectionIndex = -1;

        public GenericIni ( string filename) {
            fname = filename;
            list = new List <String> ();
        }
        /// <summary>
        /// Appends to list without clearing it, so calling load twice duplicates every line.
        /// Returns 0 on success and -1 after reporting the failure.
        /// </summary>
        public int load () {
            int r = -1;
            TextReader tr = null;
            try {
                string l;
                tr = new StreamReader(fname);
                while ((l = tr.ReadLine()) != null)  {
                    list.Add(l);
                }
                r = 0;
            } catch (Exception ex)  {
                MyMessages.ErrMsg("Crash loading Ini file:" + fname);
                MyMessages.LogMsg(" " + ex.Message);
            } finally {
                if (tr != null) tr.Close();
            }
            return r;
        }
        /// <summary>
        /// Writes to a scratch file in the same folder first and only then swaps it in, so a failed
        /// write never leaves the real file half written. Returns 0 only if the swap succeeds.
        /// </summary>
        public int save () {
            int r = -1;
            TextWriter tw = null;
            try {
                string pfn = "OUT.$$$";
                string file;
                string pn = CUtils.SplitPathFilename(fname, out file);
                // A path ending in a separator yields no file name, and the scratch file would
                // have no target to replace.
                if (file.Length < 1) {
                    MyMessages.ErrMsg("Invalid filename");
                    return r;
                }
                string outfn = pn + pfn;
                tw = new StreamWriter(outfn);
                foreach (string l in list) {
                    tw.WriteLine(l);
                }
                // The writer must be closed before the rename, or the scratch file is still held
                // open and cannot be moved.
                tw.Close();  tw = null;
                if (CUtils.RenameWithBackup(outfn, fname)) r = 0;
            } catch (Exception ex) {
                MyMessages.ErrMsg("Crash saving Ini file:" + fname + " " + ex.Message);
            } finally {
                if (tw != null) tw.Close();
            }
            return r;
        }
        /// <summary>
        /// Only the first non-blank character decides: a line whose first non-space character is
        /// not '[' never matches, so the loop always stops after one character.
        /// </summary>
        private bool isSectionMatch(string section, string subsection, string line) {
            bool match = false;
            int i;
            int m = line.Length;
            for (i = 0; i < m; i++) {
                char c = line[i];
                if (c == ' ' || c == '\t') {
                    continue;
                }
                if (c =='[') {  //found section
                    int o = i + 1;
                    // With no subsection the header must be "[section]". With one it must be
                    // "[section:subsection]", and "[section]" alone does not match.
                    if (string.IsNullOrEmpty(subsection)) {     //are we searching for a subsection?
                        if (isPhraseMatch(section, ref o, ']', line)) match = true;
                    } else {
                        if (isPhraseMatch(section, ref o, ':', line)) {
                            // isPhraseMatch leaves the offset on the ':' itself, so it is stepped
                            // past before matching the subsection.
                            o++;    //move past the :
                            if (isPhraseMatch(subsection, ref o, ']', line)) match = true;
                        }
                    }
                }
                break;
            }
            return match;
        }
        private bool isNewSection (string line) {
            bool match = false;
            int i;
            int m = line.Length;
            for (i = 0; i < m; i++) {
                char c = line[i];
                if (c == ' ' || c == '\t') {
                    continue;
                }
                if (c =='[') {
                    match = true;
                }
                break;
            }
            return match;
        }
        private bool isKeyMatch(string key, string line) {
            int o = 0;
            return isPhraseMatch(key, ref o, '=', line);
        }
        /// <summary>
        /// Compares case-insensitively and skips blanks in both the line and the key, so "Tax Rate"
        /// matches "TaxRate = 5". The key must be followed, after optional blanks, by delim. On a
        /// match offset is moved to the delim; otherwise it is left unchanged.
        /// </summary>
        private bool isPhraseMatch(string key, ref int offset, char delim, string line) {
            //this function searched for a phrase in a line.
            //leading and trailing spaces are ignored.  The match must be universal phrase match.
            bool match = false;
            int o, k;
            int m = line.Length;
            int n = key.Length;
            for (o = offset, k = 0; o < m && k < n; ) {
                char c = line[o];
                if (c == ' ' || c == '\t') {
                    if (++o < m) continue;
                    break;
                }
                char c2 = key[k];
                if (c2 == ' ' || c2 == '\t') {
                    if (++k < n) continue;
                    break;
                }
                if (char.ToLower(c)!=char.ToLower(c2)) break;  // no match
                o++;
                k++;
            }
            // Running out of line before the key is used up means only a prefix matched.
            if (k < n) {
                //not a match, done with phrase
            } else if (o < m) {   // phrase matched, but there is more on this line
                //we expect the delim after leading spaces...
                for (;o < m; o++) {
                    char c = line[o];
                    if (c == ' ' || c == '\t') {
                        continue;
                    }
                    if (c == delim) {
                        offset = o;
                        match = true;
                    }
                    break;
                }
            }  else {
                    // matched ending of phrase, so this is all. There is no delim
            }
            return match;
        }

        /// <summary>
        /// Returns "" when the section or key is absent, or the value is empty. Reading stops at
        /// the next header, so only the first section that matches is searched. A later duplicate
        /// key in the same section overwrites an earlier one, because the loop does not break on a
        /// hit.
        /// </summary>
        public string GetSectionKeyValue(string section,string subsection, string key) {
            string s = "";
            try {
                int i;
                int n = list.Count;
                newSectionIndex = -1;
                bool secHit = false;
                for (i = 0; i < n; i++) {
                    string l = list[i];
                    if (string.IsNullOrEmpty(l)) continue;
                    if (!secHit) {
                        if (isSectionMatch(section, subsection, l)) {    //look for first section header in file
                            //found section
                            secHit = true;
                        }
                    } else {
                        if (isNewSection(l)) {
                            newSectionIndex = i;
                            break;      //no match
                        }
                        if (isKeyMatch(key, l)) {    // keys
                            int q = l.IndexOf('=');
                            // Everything after the first '=' is returned untrimmed, so "Key= 5"
                            // gives " 5".
                            if (q>0 && l.Length > q + 1) {
                                s = l.Substring(q+1);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                    MyMessages.ErrMsg("Crash GetSectionKeyValue:" + ex.Message);
                    MyMessages.LogMsg(ex.StackTrace);
            }
            return s;
        }
        /// <summary>
        ///  Set a value in the list. This will not reorder the section.
        ///  Instead, the new section(s) will be placed after the current section.
        ///  This will not create a new section or subsection.
        ///  This currently only handles string keys... 5/12/2020
        /// </summary>
        /// <param name="section"></param>
        /// <param name="subsection"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns>true if value set</returns>
        public bool SetSectionKeyValue (string section,string subsection, string key, string val) {
            bool res = false;
            try {
                int i;
                int n = list.Count;
                newSectionIndex = -1;
                bool secHit = false;
                for (i = 0; i < n; i++) {
                    string l = list[i];
                    // Unlike the Get lookup, empty lines are not skipped here; they pass through
                    // isSectionMatch and isNewSection harmlessly because both loops do not run on
                    // an empty string.
                    if (!secHit) {
                        if (isSectionMatch(section, subsection, l)) {    //look for first section header in file
                            secHit = true;      //found section
                        }
                    } else {
                        // A missing key is inserted just before the next header so it stays inside
                        // the section. If the section is the last in the file, it is added at the
                        // end below.
                        if (isNewSection(l)) {
                            newSectionIndex = i;    // insert entry just before this
                            string reStr = key + "=" + val;
                            list.Insert(i, reStr);
                            res = true;
                            break;
                        }
                        if (isKeyMatch(key, l)) {    // keys
                            int q = l.IndexOf('=');
                            // A key line with nothing after '=' is replaced as well.
                            if (q>0) {
                                this.list[i] = key + '=' + val;
                                res = true;
                                break;
                            }
                        }
                    }
                }
                if (secHit && !res) {   // the section runs to the end of the file
                    list.Add(key + "=" + val);
                    res = true;
                }
            } catch (Exception ex) {
                    MyMessages.ErrMsg("Crash SetSectionKeyValue:" + ex.Message);
                    MyMessages.LogMsg(ex.StackTrace);
            }
            return res;
        }

        /// <summary>
        /// Only the leading text is checked, so "yes please" and "10" count as true; null, empty
        /// and anything else count as false.
        /// </summary>
        public static bool StrToBool(string val) {
            bool r = false;
            if (!string.IsNullOrEmpty(val)) {
                string v = val.Trim().ToLower();
                if (v.StartsWith("true") || v.StartsWith("yes") || v.StartsWith("1")) r = true;
            }
            return r;
        }
        /// <summary>
        /// Keeps the style of the value being replaced, e.g. old "No" with true gives "yes". An
        /// unknown style falls back to yes/no. oldVal must not be null.
        /// </summary>
        public static string BoolToStr(bool val, string oldVal) {
            string r;
            string ov = oldVal.Trim().ToLower();
            if (ov.StartsWith("true") || ov.StartsWith("false")) {
                r = val ? "true" : "false";
            } else if (ov.StartsWith("yes") || ov.StartsWith("no")) {
                r= val ? "yes"  : "no";
            } else if (ov == "1" || ov == "0") {
                r = val ? "1" : "0";
            } else {
                r = val ? "yes"  : "no";
            }
            return r;
        }
        public static double StrToDbl(string val) {
            double r = 0.0;
            if (!double.TryParse(val, out r )) r = 0.0;
            return r;
        }
        /// <summary>
        /// Converts a string which represents an integer to a double.  If an explicit dec/pt is present, it is assumed to be a regular double
        /// and no conversion is done. If no dec locator is found, it is assumed to be a number in pennies...so dec locator is assumed 2 digits from the end
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double LStrToDbl(string val) {
            double r = 0.0;
            if (!double.TryParse(val, out r)) {
                r = 0.0;
            } else {
                if (val.IndexOf('.') < 0) r = r / 100.0;
            }
            return r;
        }
        public static string DblToStr (double val) {
            string s = val.ToString("0.00");
            int m = s.IndexOf('.');
            // Cuts off anything past two decimals. With a "0.00" format there normally is nothing
            // to cut, and with no '.' (m is -1, e.g. a decimal comma) nothing is cut.
            if (m >= 0 && m+3<s.Length) s=s.Substring(0,m+3);
            return s;
        }
        /// <summary>
        /// Example: 12.345 becomes "1234.50" and then "1234", so the fraction of a penny is dropped
        /// rather than rounded.
        /// </summary>
        public static string DblToLStr (double val) {
            string s = ((val * 100.0)).ToString("0.00", CultureInfo.InvariantCulture);
            int m = s.IndexOf('.');
            if (m > 0) {
                s = s.Substring(0, m);
            } else if (m == 0) s = "0";
            return s;
        }
        /// <summary>
        /// Example: "1234" gives "12.34", "5" gives "0.05", "-5" gives "-0.05". Unparsable input
        /// counts as 0 and gives "0.00".
        /// </summary>
        public static string LStrToDblStr(string v) {
            string r;
            int q;
            int.TryParse(v, out q);
            bool neg = false;
            if (q < 0) {
                neg = true;
                q = -q;
            }
            if (q > 99) {
                r = (q / 100.0).ToString("0.00", CultureInfo.InvariantCulture);
            } else {
                r = "0." + q.ToString("00");
            }
            if (neg) r = '-' + r;
            return r;
        }
        /// <summary>
        /// This converts a string representation of a double to an integer string, where the dec/pt is take out, and the last two digits
        /// are pennies.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string DblStrToLStr(string v) {
            string r;
            int a,d;
            int m = v.IndexOf('.');
            if (m>0) {
                int.TryParse(v.Substring(0,m), out a);
                if (v.Length > m + 1) {
                    // Only the first two fraction digits are pennies: "12.5" gives 1250, "12.345" 1234.
                    int.TryParse(v.Substring(m+1).PadRight(2, '0').Substring(0, 2),out d);
                    // The whole part of "-0.50" parses as 0, so its sign is taken from the text.
                    r = (a == 0 && v.TrimStart().StartsWith("-") ? "-" : "") + a.ToString() + d.ToString("00");
                } else r = a.ToString()+"00";
            } else if (m == 0) {
                if (v.Length > 1) {
                    int.TryParse(v.Substring(1).PadRight(2, '0').Substring(0, 2),out d);
                    r = "0" + d.ToString("00");
                } else r = "0";
            } else {    //no dec
                int.TryParse(v, out a);
                r = a.ToString() + "00";
            }
            return r;
        }
    }
}
