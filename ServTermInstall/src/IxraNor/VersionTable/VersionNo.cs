/*
 * Holds a four-part dotted version number as 16-bit fields. The number is parsed from text,
 * printed in a fixed zero-padded form, and ordered field by field.
 */
#region USINGS
using System;
using System.Windows.Forms;
#endregion

namespace IxraNor.VersionTable
{
    public class VersionNo
    {
        private short major;
        private short minor;
        private short build;
        private short pack;

        /// <summary>
        /// Up to four dot-separated parts fill major, minor, build and pack in that order. Missing
        /// parts stay 0, and parts past the fourth are ignored. A part that TryParse rejects
        /// (non-numeric, or above 32767) leaves its field 0, so "5.x.7" gives 5.0.7.0.
        /// </summary>
        public VersionNo(string vStr)
        {
            char[] delim;
            string[] partNos;
            int n;

            delim = new char[1];
            delim[0] = '.';

            major = minor = build = pack = 0;

            partNos = vStr.Split(delim);
            n = partNos.GetLength(0);
            try
            {
                if (n > 0)
                    Int16.TryParse(partNos[0], out this.major);
                if (n > 1)
                    Int16.TryParse(partNos[1], out this.minor);
                if (n > 2)
                    Int16.TryParse(partNos[2], out this.build);
                if (n > 3)
                    Int16.TryParse(partNos[3], out this.pack);
            }
            catch
            {   // unformatted string
            }
        }

        public string FormatStr()
        {
            string returnVal;
            // Pads each field to a fixed width, so "1.2.3" formats as "01.002.0003.0000"; a field
            // wider than its pad prints in full.
            returnVal = String.Format("{0:00}.{1:000}.{2:0000}.{3:0000}", major, minor, build, pack);
            return returnVal;
        }

        // returns negative if this < v
        // zero if equal
        // positive if this > v
        public int compare(VersionNo v)
        {
            int res;
            if (this.major > v.major)
                res = 1;
            else if (this.major < v.major)
                res = -1;
            else
            {
                if (this.minor > v.minor)
                    res = 1;
                else if (this.minor < v.minor)
                    res = -1;
                else
                {
                    if (this.build > v.build)
                        res = 1;
                    else if (this.build < v.build)
                        res = -1;
                    else
                    {
                        if (this.pack > v.pack)
                            res = 1;
                        else if (this.pack < v.pack)
                            res = -1;
                        else
                            res = 0;
                    }
                }
            }
            return res;
        }
    }

}
