#region USINGS
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
#endregion

namespace IxraNor.VersionTable
{
    /// <summary>
    /// The versions of the installed programs, one line each: "file,version[,timestamp]", where
    /// file is relative to the application folder and the timestamp is the installed file's
    /// last write time (yyyymmdd_hhmmss).
    /// </summary>
    public class VersionTable
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private List<string> files = new List<string>();
        private List<VersionNo> versions = new List<VersionNo>();
        private List<string> stamps = new List<string>();

        public bool load(string path)
        {
            bool ret = false;
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] parts = line.Split(',');
                    if (parts.Length < 2) continue;
                    files.Add(parts[0].Trim());
                    versions.Add(new VersionNo(parts[1].Trim()));
                    stamps.Add(parts.Length > 2 ? parts[2].Trim() : "");
                }
                ret = true;
            }
            catch (Exception ex)
            {
                logger.Error("VersionTable load " + path + ":" + ex.Message);
            }
            return ret;
        }

        // a file that is not installed gets no timestamp
        public void GetTimeStamps()
        {
            for (int i = 0; i < files.Count; i++)
            {
                FileInfo fi = new FileInfo(Hula.Paths.AppSubdir(files[i]));
                stamps[i] = fi.Exists ? DateUtils.DateTimeToDtTmStr(fi.LastWriteTime) : "";
            }
        }

        // null saves the table of this installation, version.txt in the application folder
        public bool save(string path)
        {
            bool ret = false;
            if (path == null) path = Hula.Paths.AppSubdir("version.txt");
            try
            {
                using (StreamWriter tw = new StreamWriter(path))
                {
                    for (int i = 0; i < files.Count; i++)
                        tw.WriteLine(files[i] + "," + versions[i].FormatStr() + "," + stamps[i]);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                logger.Error("VersionTable save " + path + ":" + ex.Message);
            }
            return ret;
        }
    }
}
