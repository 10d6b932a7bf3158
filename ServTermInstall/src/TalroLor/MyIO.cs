/*
 * Static file-system helpers that probe for a file and for the psql and mysql client executables.
 * DoesFileExist splits a path into folder and name and accepts a '*' pattern in the name. The two
 * lookup methods build candidate paths under an optional drive letter and return the full
 * executable path, or null when nothing is found.
 */
#region USINGS
using System;
using System.IO;

#endregion

namespace TalroLor
{
    public static class MyIO
    {
        /// <summary>
        /// determines if a file exists
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>true if it exists</returns>
        public static bool DoesFileExist(string file)
        {
            bool rc = false;
            try
            {
                // The later of the last '\' and the last '/' splits the path, so "C:\data\*.log"
                // gives folder "C:\data" and name "*.log". A path with no separator makes
                // Substring(0, -1) throw, which the catch logs and turns into false.
                int sLoc = file.LastIndexOf('\\');
                int sLoc1 = file.LastIndexOf('/');
                if (sLoc < sLoc1)
                    sLoc = sLoc1;
                string fName = file.Substring(sLoc + 1);
                string fDir = file.Substring(0, sLoc);

                if (System.IO.Directory.Exists(fDir))
                {
                    // Only '*' starts a pattern search, where any match in the folder counts;
                    // every other name is checked through FileInfo.
                    if (fName.LastIndexOf('*') >= 0)
                    {
                        string[] fileNames = System.IO.Directory.GetFiles(fDir, fName);
                        if (fileNames.GetLength(0) > 0)
                            rc = true;
                    }
                    else
                    {
                        FileInfo inf = new FileInfo(file);
                        rc = inf.Exists;
                    }
                }             
            }
            catch (Exception ex)
            {
                MyMessages.LogMsg("DoesFileExist failed:" + file + " " + ex.Message);
            }
            return rc;
        }

        public static string GetPostgresExePath(char drive)
        {
            string libPath = null;
            string libDrive = "";
            // A drive of 0 adds no letter, so "/pgsql" resolves against the root of the current
            // drive; 'c' gives "C:/pgsql".
            if (drive != 0)
            {
                libDrive = drive.ToString().ToUpper() + ":";
            }

            /* check the following path */
            string fPath;
            string fDir = libDrive + @"/pgsql";
            if (System.IO.Directory.Exists(fDir))
            {
                fPath = fDir + @"/bin/psql.exe";
                if (System.IO.File.Exists(fPath))
                    libPath = fPath;
            }
            return libPath;
        }

        public static string GetMySqlExePath(char drive)
        {
            string libPath = null;
            string libDrive = "";
            if (drive != 0)
            {
                libDrive = drive.ToString().ToUpper() + ":";
            }

            /* check the following paths */
            string fPath;
            // When the x86 MySQL folder exists it is searched first, and "/Program Files/MySQL"
            // becomes a second pass; otherwise only "/Program Files/MySQL" is searched.
            string lPath = libDrive + @"/Program Files (x86)/MySQL";
            bool is86 = (System.IO.Directory.Exists(lPath));
            if (!is86)
            {
                lPath = libDrive + @"/Program Files/MySQL";
            }

            // The loop makes at most two passes. A missing folder in either pass returns null at
            // once, and the loop stops on a hit or after the non-x86 pass.
            while (true) // try twice with first lPath 32/64 bit or standard "/Program Files/MySQL"
            {
                if (!System.IO.Directory.Exists(lPath))
                    return null;

                string[] allDir = System.IO.Directory.GetDirectories(lPath, "*");
                int dirCnt = allDir.GetLength(0);
                for (int i = 0; i < dirCnt; i++)
                {
                    // The test runs on the whole lowercased path, so "C:/Program Files/MySQL/MySQL
                    // Server 8.0" qualifies. The first such folder in GetDirectories order that
                    // holds bin/mysql.exe wins.
                    int sLoc = allDir[i].ToLower().IndexOf("server ");
                    if (sLoc > -1)  // have a server dir
                    {
                        fPath = allDir[i] + @"/bin/mysql.exe";
                        if (System.IO.File.Exists(fPath))
                        {
                            libPath = fPath;
                            break;
                        }
                    }
                }
                if (libPath != null)
                {
                    break;
                }
                if (is86)
                {
                    lPath = libDrive + @"/Program Files/MySQL";
                    is86 = false;
                }
                else
                {
                    break;
                }
            }
            return libPath;
        }
    }
}
