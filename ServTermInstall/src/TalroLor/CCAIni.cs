/*
 * Holds one shared GenericIni for CCA.ini under Paths.AppRootDir, created and loaded on the first
 * GetInstance call; the result of load is not checked.
 */
using System.IO;
using Hula;

namespace TalroLor {
    public class CCAIni : GenericIni {
        private static CCAIni instance = null;
        protected CCAIni (string filename) : base (filename) {}
        public static CCAIni GetInstance() {
            if (instance == null) {
                string fname = Path.Combine(Paths.AppRootDir,"HulaPOSServer\\TerminalSetup\\CCA.ini");
                instance = new CCAIni(fname);
                instance.load();
            }
            return instance;
        }
    }
}
