/*
 * Deletes the files in one folder that match a set of wildcard patterns, trying each file
 * separately so that one failure does not stop the rest.
 */
using System;
using System.IO;

namespace ServTermInstall
{
    /// <summary>
    /// Removes the temporary setup files matching the given patterns from one folder.
    /// </summary>
    public class DeleteSetupFiles
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string dir;
        private string[] patterns;

        public DeleteSetupFiles(string dir, params string[] patterns)
        {
            this.dir = dir;
            this.patterns = patterns;
        }

        // a missing folder has nothing to delete
        public void Delete()
        {
            if (!Directory.Exists(dir)) return;
            foreach (string pattern in patterns)
            {
                // Only the top folder is searched. Each pattern is listed after the earlier
                // deletions, so a file matching two patterns is removed once.
                foreach (string fname in Directory.GetFiles(dir, pattern))
                {
                    try
                    {
                        File.Delete(fname);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be deleted is only logged.
                        logger.Debug("Cannot delete " + fname + ":" + ex.Message);
                    }
                }
            }
        }
    }
}
