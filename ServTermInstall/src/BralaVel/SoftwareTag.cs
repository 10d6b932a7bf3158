using System;

using IxraNor;

namespace BralaVel
{
    /// <summary>
    /// One terminal's license record as stored under "&lt;term&gt;#:&lt;module key&gt;":
    /// "id9,man=0,res=1,chk=0,tag=HULA...,hid=...". The software type comes first and the service
    /// tag is the fourth value, where Altadll.ReadRegData and GaltenixRegKey.GetHulaSvrKey look
    /// for them.
    /// </summary>
    public class SoftwareTag
    {
        public string software = "";
        public int isManual = 0;
        public int lastResult = 0;          // api response code
        public int unixLastCheckTime = 0;   // seconds since 1/1/1970
        public string hIdStr = "";          // hardware id

        public string ServiceTag { get; set; } = "";

        // empty data (no registry key yet) gives an empty record
        public SoftwareTag(string iniData)
        {
            if (string.IsNullOrEmpty(iniData)) return;

            string[] fields = iniData.Split(',');
            software = fields[0];
            for (int i = 1; i < fields.Length; i++)
            {
                int q = fields[i].IndexOf('=');
                if (q < 0) continue;
                string val = fields[i].Substring(q + 1);
                switch (fields[i].Substring(0, q))
                {
                    case "man": int.TryParse(val, out isManual); break;
                    case "res": int.TryParse(val, out lastResult); break;
                    case "chk": int.TryParse(val, out unixLastCheckTime); break;
                    case "tag": ServiceTag = val; break;
                    case "hid": hIdStr = val; break;
                }
            }
        }

        public int HoursSinceLastCheck()
        {
            return (DateUtils.DateTimeToSecs(DateTime.Now) - unixLastCheckTime) / DateUtils.SECS_PER_HOUR;
        }

        public string SpliceIniData()
        {
            return software + ",man=" + isManual + ",res=" + lastResult + ",chk=" + unixLastCheckTime +
                ",tag=" + ServiceTag + ",hid=" + hIdStr;
        }
    }
}
