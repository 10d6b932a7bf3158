/*
 * Fetches an HTTP page that is expected to be a server-generated directory listing and returns the
 * names of its subdirectories. webDirs downloads the page, gets the pattern from
 * GetDirectoryListingRegexForUrl and collects the name group of each match, leaving out the
 * parent-directory entry. Any failure is shown in a message box, and whatever was collected so far
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ServTermInstall {
    public class WebStuff {
        /// <summary>
        /// Returns a pattern for lines marked [DIR] whose link text is captured as name; any URL
        /// other than strToMatch throws NotSupportedException.
        /// </summary>
        public static string GetDirectoryListingRegexForUrl(string url, string strToMatch) {
            if (url.Equals(strToMatch)) {
                return "\\[DIR\\].*<a href=\".*\">(?<name>.*)</a>";
            }
            throw new NotSupportedException();
        }

        public static IList<String> webDirs (string httpStr) {
            IList<string> sp = new List <string>();
            try {
                string url = httpStr;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                        string html = reader.ReadToEnd();
                        // Both arguments are the same string, so the pattern lookup never throws
                        // here.
                        Regex regex = new Regex(GetDirectoryListingRegexForUrl(url, httpStr));
                        MatchCollection matches = regex.Matches(html);
                        if (matches.Count > 0) {
                            foreach (Match match in matches) {
                                if (match.Success) {
                                    string name = match.Groups["name"].ToString();
                                    if (name.ToUpper().StartsWith("PARENT DIRECTORY"))
                                    {
                                        continue;
                                    }
                                    sp.Add(name);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show("WebDirs:" + ex.Message);
            }
            return sp;
        }
    }
}
