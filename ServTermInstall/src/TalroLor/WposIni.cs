/*
 * Same lazy shared-instance pattern for WPOS.ini under Paths.AppRootDir; the constructor is
 * public, so callers may also build separate unshared instances.
 */
using System.IO;
using Hula;

namespace TalroLor {
    public class WposIni : GenericIni {
        private static WposIni instance = null;

        public WposIni (string filename) : base (filename) {}
        public static WposIni GetInstance() {
            if (instance == null) {
                string fname = Path.Combine(Paths.AppRootDir,"HulaPOSGui\\WPOS.ini");
                instance = new WposIni(fname);
                instance.load();
            }
            return instance;
        }
    }
}
