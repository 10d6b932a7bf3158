/*
 * Manages software licensing through a GalsaLix.Billing client: install, reinstall, uninstall,
 * licence checks, API-key lookup and location listing or creation. ReadRegData loads the AltId,
 * ApiKey and LocnId values and the entries under GaltenixRegKey once into static fields and lists
 * shared by every Altadll instance, and many public methods call it first. ClearRegData empties
 * the lists so the next ReadRegData reads again. Each API method sets identity, software type, API
 * key and service tag on holder, calls GetHID, makes the request, then reads fields such as status
 * or api_message back through getParam and maps substrings of them to a 0 or -1 result.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Principal;

using GalsaLix;
using BralaVel;
using IxraNor;

namespace ServTermInstall
{
    /// <summary>
    /// Credentials and parsed software entries live in static fields, so all instances see the same
    /// data. The Billing client, location list and module list are per instance.
    /// </summary>
    public class Altadll
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static values that ReadRegData fills from RegAccess. They stay null until it runs, and
        /// API calls pass them to holder as they are.
        /// </summary>
        public static string altaId = null;
        public static string apiKey = null;
        public static string locnId = null;
        /// <summary>
        /// Set from the key whose name contains "hu_serv": the type is the text before the first
        /// comma of its value, and the tag comes from SoftwareTag.
        /// </summary>
        public static string serverIdType = null;
        public static string serverSID = null;
        public static string stationSID = null;
        /// <summary>
        /// Incremented once for each id10, id15 or id16 entry parsed from a "hu_modls" value.
        /// ReadRegData adds to it and does not reset it.
        /// </summary>
        public static int countCCA = 0;
        public static string modules = null;

        /// <summary>
        /// Each instance has its own Billing object. Its Set* calls and the getParam results of the
        /// last request stay on it between calls, so every method sets the fields it needs before
        /// each request.
        /// </summary>
        protected GalsaLix.Billing     holder = null;
        /// <summary>
        /// Holds every key and value ReadRegData read. A non-empty list also tells ReadRegData it
        /// has already run.
        /// </summary>
        private static IList<RegKeyPair> keypairs = new List<RegKeyPair>();
        /// <summary>
        /// Every software entry found by ReadRegData, tagged with a category. Uninstall, reinstall
        /// and tag lookup go through this list in insertion order.
        /// </summary>
        private static IList<SoftwareUsed> softwareUsed = new List<SoftwareUsed>();

        /// <summary>
        /// Filled by GetLocations: locationStr keeps the raw response and locations keeps the
        /// parsed id and name pairs that FindLocnName searches.
        /// </summary>
        public string locationStr = "";
        public IList<LocId> locations = new List<LocId>();

        /// <summary>
        /// Grows across ProcessModulesString calls. Entries are unique by exact module name and
        /// service tag.
        /// </summary>
        public IList<OtherModule> lModules = new List<OtherModule>();
        public string loadedModules = null;
        public bool didFirstCheckLicense = false;

        private static string modulesStr = null;

        #region Constructor

        /// <summary>
        /// Creates the Billing client that this instance uses for all of its API calls.
        /// </summary>
        public Altadll()
        {
            holder = new GalsaLix.Billing();
        }
        /// <summary>
        /// One name and value pair as returned by GaltenixRegKey.SubKeys and ReadKey.
        /// </summary>
        public class RegKeyPair
        {
            public string key;
            public string val;
            public RegKeyPair(string k, string v)
            {
                key = k;    
                val = v;
            }
        }
        public class SoftwareUsed
        {
            /// <summary>
            /// Categories that fix the order of work: DoUninstall does CCA and OTHER first, and
            /// DoReinstall does SERVER, then STATION, then the rest.
            /// </summary>
            public const int IT_SERVER = 1;
            public const int IT_STATION = 2;
            public const int IT_CCA = 3;
            public const int IT_OTHER = 4;
            public string stype;
            public string serviceTag;
            public int itype;

            public SoftwareUsed(string t, string s, int it)
            {
                stype = t;
                serviceTag = s;
                itype = it;
            }

        }
        public class LocId
        {
            public string id;
            public string name;

            public LocId(string i, string n)
            {
                id = i;
                name = n; 
            }

        }
        /// <summary>
        /// One module and its service tag. inRegistry records whether ProcessModulesString got it
        /// with fromReg set.
        /// </summary>
        public class OtherModule
        {
            public string moduleName = null;
            public string serviceTag = null;
            public bool   inRegistry;

            public OtherModule(string _module, string _sid, bool _inReg)
            {
                moduleName = _module;
                serviceTag = _sid;
                inRegistry = _inReg;
            }
            /// <summary>
            /// Static flag that ProcessModulesString sets to true when it adds a module that did
            /// not come from the registry source.
            /// </summary>
            public static bool mustSaveModule = false;
        }
     
        #endregion
        #region Data

        /// <summary>
        /// Returns true when any cached key, lowercased, contains "#:hu_pos" or "#:hu_serv". Any
        /// failure is logged and the result is false.
        /// </summary>
        public bool hasSoftwareTags()
        {
            bool ret = false;
            try
            {
                this.ReadRegData();
                if (keypairs.Count > 0)
                {
                    string s;
                    foreach (RegKeyPair kp in keypairs)
                    {
                        s = kp.key.ToLower();
                        // The test is "> 0", so a match at position 0 does not count and the tag
                        // must follow some prefix. For example "x#:hu_pos" matches but "#:hu_pos"
                        // alone does not.
                        if (s.IndexOf("#:hu_pos") > 0 || s.IndexOf("#:hu_serv") > 0)
                        {
                            ret = true; break;
                        }
                    }
                }
            }
            catch (Exception e) { logger.Error("HasSoftwareTags:" + e.Message, e); }
            return ret;
        }

        /// <summary>
        /// Empties both static caches so the next ReadRegData reads from the source again. The
        /// credential fields and countCCA keep their values.
        /// </summary>
        public void ClearRegData()
        {
            keypairs.Clear();
            softwareUsed.Clear();
        }
        /// <summary>
        /// Loads credentials and classifies each key into softwareUsed. Key names are lowercased
        /// before matching, and "hu_serv" is tested before "hu_pos".
        /// </summary>
        public void ReadRegData()
        {
            // Runs once per cache fill. Later calls return at once until ClearRegData empties
            // keypairs.
            if (keypairs.Count > 0) return;
            
            try
            {
                altaId = RegAccess.Get("AltId");
                apiKey = RegAccess.Get("ApiKey");
                locnId = RegAccess.Get("LocnId");


                // A null key array leaves the caches empty, so the next call tries again.
                string[] keys = GaltenixRegKey.SubKeys();
                if (keys != null)
                {
                    for (int i = 0; i < keys.Length; i++)
                    {
                        int sidPos;
                        string str, key = keys[i];
                        string lckey = key.ToLower();
                        GaltenixRegKey.ReadKey(key, out str);
                        keypairs.Add(new RegKeyPair(key, str));
                        // The name must contain "hu_serv" after position 0. ReadRegData does not
                        // require the "#:" prefix that hasSoftwareTags checks.
                        if (lckey.IndexOf("hu_serv") > 0)
                        {
                            // If the value has no comma, sidPos is -1 and Substring throws. The
                            // catch logs it and the remaining keys are skipped, but keypairs is
                            // already non-empty, so no re-read happens without ClearRegData.
                            sidPos = str.IndexOf(',');
                            serverIdType = str.Substring(0, sidPos);
                            SoftwareTag st = new SoftwareTag(str);
                            serverSID = st.ServiceTag;
                            softwareUsed.Add(new SoftwareUsed(serverIdType, serverSID, SoftwareUsed.IT_SERVER));
                        }
                        else if (lckey.IndexOf("hu_pos") > 0)
                        {
                            // The station entry always gets the fixed type "id1", which is the
                            // type findServiceTagForSoftwareType maps to stationSID.
                            SoftwareTag st = new SoftwareTag(str);
                            stationSID = st.ServiceTag;
                            softwareUsed.Add(new SoftwareUsed("id1", stationSID, SoftwareUsed.IT_STATION));
                        }
                        else if (lckey.StartsWith("hu_modls"))
                        {
                            // The value is a ';'-separated list of "type:tag" items. For
                            // "id10:AB;id3:CD", id10 becomes IT_CCA (countCCA rises by 1) and id3
                            // becomes IT_OTHER.
                            modules = str;
                            char[] sc = {';'};
                            char[] cc = {':'};
                            string[] ss = str.Split(sc);
                            foreach (string s1 in ss)
                            {
                                string[] repsToSid = s1.Split(cc);
                                // An item is skipped unless its type starts with "id" and its tag
                                // is not empty. Anything after a second ':' is ignored.
                                if (repsToSid.Length >= 2 && repsToSid[0].StartsWith("id") && repsToSid[1].Length > 0)
                                {
                                    int itype = SoftwareUsed.IT_OTHER;
                                    // Only id10, id15 and id16 count as CCA. Every other "id" type
                                    // keeps IT_OTHER.
                                    switch (repsToSid[0])
                                    {
                                        case "id10":
                                        case "id15":
                                        case "id16":
                                            countCCA++;itype = SoftwareUsed.IT_CCA; break;  /* everything else is station specific */
                                    }
                                    softwareUsed.Add(new SoftwareUsed(repsToSid[0], repsToSid[1], itype));
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e) { logger.Error("ReadRegData:" + e.Message, e); }
        }

        /// <summary>
        /// Makes sure the cache is loaded, then returns the type parsed from the "hu_serv" value,
        /// or null if there was none.
        /// </summary>
        public string GetServerIdType()
        {
            this.ReadRegData();
            return serverIdType;
        }

        /// <summary>
        /// Passes straight through to the Billing client, using whatever fields were last set on
        /// holder.
        /// </summary>
        public string GetHID()
        {
            return holder.GetHID();
        }

        /// <summary>
        /// Finds the right serviceTag matching passed softwareType
        /// </summary>
        /// <param name="softwareType">which software is being queried (i.e, ID1, ID10, id15 etc)</param>
        /// <returns></returns>
        public string findServiceTagForSoftwareType(string softwareType)
        {
            // Returns an empty string when nothing matches or on failure.
            string serviceTag = "";
            try
            {
                this.ReadRegData();
                // Server types id9 and id17 map to serverSID and id1 maps to stationSID. Other
                // types take the first softwareUsed entry whose type is equal, case-sensitive, so
                // "ID10" would not find "id10".
                if (softwareType == "id9" || softwareType == "id17")
                    serviceTag = serverSID;
                else if (softwareType == "id1")
                    serviceTag = stationSID;
                else
                {
                    foreach (SoftwareUsed su in softwareUsed)
                    {
                        if (su.stype == softwareType)
                        {
                            serviceTag = su.serviceTag;
                            break;
                        }
                    }
                }
            }
            catch (Exception e) { logger.Error("FindServiceTagForSoftwareType:" + e.Message, e); }
            return serviceTag;
        }
        /// <summary>
        /// Reads the terminal data for a terminal number and type through RegAccess, and gets the
        /// service tag from it with SoftwareTag.
        /// </summary>
        private string GetServiceTagFromReg(string termNoStr, string softwareType)
        {
            string serviceTag = "";
            string rValue = RegAccess.GetTermData(termNoStr, softwareType);
            SoftwareTag st = new SoftwareTag(rValue);
            serviceTag = st.ServiceTag;
            return serviceTag;
        }
        /// <summary>
        /// True for null or for any text containing "null" in any case, so "Nullable" and "null"
        /// both give true.
        /// </summary>
        public bool isNullApiResp(string str)
        {
            bool ret = false;
            if (str == null || str.ToLower().IndexOf("null") >= 0) ret = true;
            return ret;
        }
        /// <summary>
        /// Uses the same test as isNullApiResp but maps a match to an empty string, so callers get
        /// "" rather than null or a literal "null" message.
        /// </summary>
        private string NullApiStr(string str)
        {
            if (str == null || str.ToLower().IndexOf("null") >= 0) str = "";
            return str;
        }
        #endregion

        #region Uninstall

        /// <summary>
        /// Returns 0 only when the status contains "uninstalled". A status containing "null"
        /// becomes "" and gives -1, as does an exception. apiRes holds the raw Billing result.
        /// </summary>
        private int Uninstall(string softwareTypeStr, string serviceTag, out int apiRes, out string resStr)
        {
            int ret = -1;
            apiRes = -1;
            resStr = "";
            try
            {
                // The client fields are set and GetHID is called before UnInstall, in the same
                // order used by the other API methods.
                holder.SetGaltenixID(altaId);
                holder.SetSoftType(softwareTypeStr);
                holder.SetApiKey(apiKey);
                holder.SetSID(serviceTag);
                holder.GetHID();
                apiRes = holder.UnInstall(altaId, softwareTypeStr, apiKey, serviceTag);
                resStr = holder.getParam("status");
                if (resStr.ToLower().IndexOf("null") >= 0) resStr = "";
                else if (resStr.ToLower().IndexOf("uninstalled") >= 0) ret = 0;

                logger.Debug("Uninstall " + softwareTypeStr + " " + DisplayServiceTag(serviceTag) + "=" + apiRes + ":" + resStr);
            }
            catch (Exception e)
            {
                logger.Debug("Uninstall:" + softwareTypeStr + " " + DisplayServiceTag(serviceTag) + ":" + e.Message, e);
            }
            return ret;
        }

        /// <summary>
        /// Iterate through softwareUsed array, uninstalling each piece of software
        /// </summary>
        /// <param name="resStr"></param>
        /// <returns></returns>
        public int DoUninstall(out string resStr)
        {
            // Tries to uninstall every entry even after a failure. It returns 0 only if all
            // attempts returned 0, and each non-empty status is added to resStr with ':' after it,
            // for example "uninstalled:uninstalled:".
            int ret = -1;
            resStr = "";
            try
            {
                int apiRes, uninstallErrors = 0;
                string s;

                this.ReadRegData();
                /* do modules first.  On HUB station, this is CCA, that has station sid as master. */
                foreach (SoftwareUsed su in softwareUsed)
                {
                    // First pass: CCA and other modules. On a hub station these hang off the
                    // station tag, so they go before the server and station entries.
                    if (su.itype == SoftwareUsed.IT_CCA || su.itype == SoftwareUsed.IT_OTHER)
                    {
                        if (Uninstall(su.stype, su.serviceTag, out apiRes, out s) != 0) uninstallErrors++;
                        if (!string.IsNullOrEmpty(s)) resStr += s + ":";
                    }
                }
                // Second pass: everything skipped in the first pass, which means the server and
                // station entries.
                foreach (SoftwareUsed su in softwareUsed)
                {
                    if (su.itype == SoftwareUsed.IT_CCA || su.itype == SoftwareUsed.IT_OTHER)
                        continue; /* skip modules */
                    if (Uninstall(su.stype, su.serviceTag, out apiRes, out s) != 0) uninstallErrors++;
                    if (!string.IsNullOrEmpty(s)) resStr += s + ":";
                }
                    
                // Any failed attempt in either pass leaves the result at -1.
                if (uninstallErrors == 0) ret = 0;
            }
            catch (Exception e) { logger.Error("Uninstall:" + e.Message, e); }
            return ret;
        }

        /// <summary>
        /// Retrieve an API Key for a user by AltaId and password
        /// On Page 2 (install server tags)
        /// </summary>
        /// <param name="tAltaId"></param>
        /// <param name="altaPass"></param>
        /// <returns></returns>
        public string GetAPIKey(string tAltaId, string altaPass)
        {
            // Asks the API for the key matching this AltId and password. It returns "" if the call
            // throws, and the key itself is only logged masked.
            string apiKeyStr = "";
            try
            {
                apiKeyStr = holder.getAPIkey(tAltaId, altaPass);
                // Logs the success, message and api_message fields so a failed lookup can be
                // diagnosed without showing the key.
                logger.Debug(String.Format("GetAPIKey succ={0} msg={1} api_msg={2} apikey={3}",
                holder.getParam("success"), holder.getParam("message"), holder.getParam("api_message"), MaskSecret(apiKeyStr)));
            }
            catch (Exception e) { logger.Error("GetAPIKey:" + e.Message, e); }
            return apiKeyStr;
        }

        /// <summary>
        /// Returns 0 only when the status contains "reinstalled" but not "not reinstalled". An
        /// empty service tag returns -1 with a fixed message and no API call.
        /// </summary>
        public int Reinstall(string softwareType, string serviceTag, out int apiRes, out string resStr)
        {
            // barrier records the last step reached, and the catch logs it so an exception points
            // to the step that threw.
            int ret = -1, barrier = 0;
            resStr = "";
            apiRes = -1;
            try
            {
                barrier = 5;
                this.ReadRegData();
                barrier = 10;
                string oldHID = serviceTag;
                barrier = 20;
                holder.SetGaltenixID(altaId);
                barrier = 30;
                holder.SetSoftType(softwareType);
                barrier = 40;
                holder.SetApiKey(apiKey);
                barrier = 50;
                holder.SetSID(serviceTag);
                barrier = 60;
                holder.GetHID();
                barrier = 70;
                if (string.IsNullOrEmpty(serviceTag))
                {
                    resStr = "SOFTWARE HAS NO SERVICE TAG";
                    logger.Debug("Reinstall:" + softwareType + ":" + resStr);
                }
                else
                {
                    barrier = 100;
                    apiRes = holder.ReInstall(altaId, softwareType, apiKey, serviceTag);   

                    barrier = 110;
                    // "not reinstalled" must be tested before "reinstalled" because the first
                    // contains the second. Otherwise a refusal would be read as success.
                    resStr = holder.getParam("status");
                    if (resStr.ToLower().IndexOf("null") >= 0) resStr = "";
                    else if (resStr.ToLower().IndexOf("not reinstalled") >= 0) { /* not an error */}
                    else if (resStr.ToLower().IndexOf("reinstalled") >= 0) ret = 0;
                    logger.Debug("Reinstall " + softwareType + " " + DisplayServiceTag(serviceTag) + "=" + apiRes + ":" + resStr);
                }
            }
            catch (Exception e)
            {
                logger.Error("Reinstall:" + barrier + ":" + e.Message, e);
            }
            return ret;
        }

        /// <summary>
        /// Reinstalls in three stages: the first server entry, then the first station entry, then
        /// every module. Each later stage runs only if no earlier reinstall failed, and statuses
        /// collect in resStr separated by ':'.
        /// </summary>
        public int DoReinstall(out string resStr)
        {
            int ret = -1;
            resStr = "";
            try
            {
                int apiRes;
                string s;
                int errors = 0;
                this.ReadRegData();
                foreach (SoftwareUsed su in softwareUsed)
                {
                    // The loop stops after the first server entry, so a second server entry is
                    // never reinstalled.
                    if (su.itype == SoftwareUsed.IT_SERVER) /* is server management software, need to do this first */
                    {
                        if (Reinstall(su.stype, su.serviceTag, out apiRes, out s) < 0) errors++;
                        if (!string.IsNullOrEmpty(s)) resStr += s + ":";
                        break;
                    }
                }
                // Station software is skipped if the server reinstall returned -1.
                if (errors == 0)
                {
                    foreach (SoftwareUsed su in softwareUsed)
                    {
                        if (su.itype == SoftwareUsed.IT_STATION) /* station software next */
                        {
                            if (Reinstall(su.stype, su.serviceTag, out apiRes, out s) < 0) errors++;
                            if (!string.IsNullOrEmpty(s)) resStr += s + ":";
                            break;
                        }
                    }
                }
                if (errors == 0)
                { 
                    // Modules run only if both earlier stages succeeded, and the loop stops at the
                    // first module that fails.
                    foreach (SoftwareUsed su in softwareUsed)
                    {
                        if (su.itype == SoftwareUsed.IT_OTHER || su.itype == SoftwareUsed.IT_CCA)
                        {
                            if (Reinstall(su.stype, su.serviceTag, out apiRes, out s) < 0) errors++;
                            if (!string.IsNullOrEmpty(s)) resStr += s + ":";
                            if (errors > 0)
                                break;
                        }
                    }
                }
                if (errors > 0) logger.Debug("DoReinstall:ERROR");
            }
            catch (Exception e) { logger.Error("Reinstall:" + e.Message, e); }
            return ret;
        }
        /// <summary>
        /// Logs only the last four characters of a tag, so "ABCDEFGH" shows as "...EFGH" and tags
        /// of four characters or fewer are shown whole. The tag must not be null.
        /// </summary>
        private string DisplayServiceTag(string origServiceTag)
        {
            if (origServiceTag.Length > 4) return "..." + origServiceTag.Substring(origServiceTag.Length - 4);
            return origServiceTag;
        }
        #endregion

        #region Install

        /// <summary>
        /// Installs a software type for an account and location. The outcome depends on api_message
        /// and the returned s_id, with a licence check and a forced reinstall when the API says the
        /// software is already installed.
        /// </summary>
        public int Install(string theAltaId, string theApiKey, string softwareType, string locnId,
            out int apiRes, out string resStr, out string serviceTag)
        {
            int ret = -1, barrier = 0;
            apiRes = -1;
            resStr = "";
            serviceTag = "";
            try
            {
                barrier = 5;
                string tempHID;
                barrier = 10;
                logger.Debug(" *INSTALL*:" + theAltaId+ " "+MaskSecret(theApiKey)+" (" + softwareType + ") Locn="+locnId);
                barrier = 20;
                holder.SetGaltenixID(theAltaId);
                barrier = 30;
                holder.SetSoftType(softwareType);
                barrier = 40;
                holder.SetApiKey(theApiKey);
                barrier = 50;
                barrier = 60;
                tempHID = holder.GetHID();
                barrier = 100;
                // The HID from the client is sent with the install request. s_id in the response
                // becomes the service tag handed back to the caller.
                apiRes = holder.doInstall(theAltaId, softwareType, tempHID, locnId);
                barrier = 110;
                resStr = holder.getParam("status");
                barrier = 120;
                serviceTag = holder.getParam("s_id");
                barrier = 130;
                // resStr ends up as api_message, and the success tests below use its lowercased
                // form.
                resStr = holder.getParam("api_message");
                barrier = 200;
                logger.Debug(" Install resp (SID)=" + serviceTag + " " + resStr);
                string lResStr = resStr.ToLower();
                // An "already installed" reply goes on to the retry path only when s_id starts
                // with "hula".
                if (lResStr.IndexOf("already installed") >= 0)  /* woohoo!  will be able to reinstall */
                {
                    // The client is given the returned tag before the licence check, so
                    // CheckLicense and any ReInstall use it.
                    if (!string.IsNullOrEmpty(serviceTag) && serviceTag.ToLower().StartsWith("hula"))
                    {
                        holder.SetGaltenixID(theAltaId);
                        holder.SetSID(serviceTag);
                        holder.SetSoftType(softwareType);
                        holder.SetApiKey(theApiKey);
                        tempHID = holder.GetHID();
                        /*
                             * The above installation returned a service tag believed to be incorrect.
                             Now I will check license using that service tag.  If it works, all is good
                             and nothing else needs to be done.  BUT, if does not,  I will need to do a forced
                             reinstallation (the licensee already has this IP address registered)

                             * API Error 102 indicates that such service tag has not been assigned against the IP address 
                             * of the client host computer. In this case, it will be appropriate to consider this as a 
                             * new installation and perform an API install to get a valid service tag.
                             */
                        logger.Debug("Checking if this is a license on THIS computer");
                        logger.Debug("Check license " + theAltaId + ":" + serviceTag + ":" + softwareType);
                        // Checks whether the returned tag is licensed for this machine's HID. The
                        // api_message of this check decides between a forced reinstall and taking
                        // the check result.
                        int resp = holder.CheckLicense(theAltaId, serviceTag, softwareType, tempHID);
                        string api_msg = holder.getParam("api_message");
                        string msg = holder.getParam("message");
                        string stt = holder.getParam("status");
                        logger.Debug(" ... = " + resp + ":" + api_msg + ":" + msg + ":" + stt);
                        // On a failed check, ReInstall is tried. "not reinstalled" or any unknown
                        // status clears serviceTag, which stops the final test below from treating
                        // the install as usable.
                        if (api_msg.ToLower().IndexOf("fail") >= 0)
                        {
                            logger.Debug(" trying a reinstall:" + theAltaId + ":" + MaskSecret(theApiKey) + ":" + DisplayServiceTag(serviceTag));
                            int apiSucc = holder.ReInstall(theAltaId, softwareType, theApiKey, serviceTag);
                            string fResStr = holder.getParam("status");
                            logger.Debug("  =" + apiSucc + ":" + fResStr);
                            if (fResStr.ToLower().IndexOf("not reinstalled") >= 0)
                            {
                                serviceTag = ""; /* clear SID so it won't do reset locn on server registration */
                            }
                            else if (fResStr.ToLower().IndexOf("reinstalled") >= 0)
                            {
                                ret = 0; /* we're all set! */
                            }
                            else
                            {
                                serviceTag = "";
                            }
                        }
                        else
                        {
                            // Only OK or INSTALLED from the licence check counts as success.
                            // apiRes is then replaced with that response, and any other answer
                            // clears the tag.
                            if (resp == (int)GalsaLix.Billing.RESPID.OK || resp == (int)GalsaLix.Billing.RESPID.INSTALLED) /* yea!  It worked */
                            {
                                apiRes = resp;
                                ret = 0;
                            }
                            else /* license check didn't work */
                            {
                                serviceTag = "";
                            }
                        }
                    }
                }
                // Final decision from the install message. "failure" keeps the result already
                // reached. Otherwise, unless the text contains "not installed", a tag that is
                // non-empty and does not contain "null" gives 0. For example, a cleared tag leaves
                // -1.
                if (lResStr.IndexOf("failure") >= 0)
                { 
                    /* already reported it, need to display it, but keep return value of -1 */
                }
                else if (lResStr.IndexOf("not installed") < 0)
                { 
                    /* a valid serviceTag means the install is usable */
                    if (string.IsNullOrEmpty(serviceTag) || serviceTag.ToLower().IndexOf("null") >= 0)
                    {   }
                    else ret = 0; /*  OK! */
                }
            }
            catch (Exception e)
            {
                logger.Error("Reinstall:" + barrier + ":" + e.Message, e);
            }
            return ret;
        }

        #endregion
        #region Misc

        /// <summary>
        /// id9 and id17 are the server software types, matching the mapping in
        /// findServiceTagForSoftwareType.
        /// </summary>
        private bool IsServerSoftwareType(string str)
        {
            return (str == "id9" || str == "id17");
        }

        /// <summary>
        /// Logs only whether a secret exists: "***" for any non-empty value and "" for null or
        /// empty.
        /// </summary>
        private static string MaskSecret(string secret)
        {
            return string.IsNullOrEmpty(secret) ? "" : "***";
        }

        /// <summary>
        /// Returns 0 when CheckLicense gives OK or INSTALLED, -999 for NULLAPIRESP, and -1
        /// otherwise or on exception. resStr gets message and apiStr gets api_message, with "null"
        /// text mapped to "".
        /// </summary>
        public int DoCheckLicense(string softwareType, out int apiRes, out string resStr, out string apiStr)
        {
            int ret = -1;
            apiRes = -1;
            resStr = apiStr = "";

            try
            {
                this.ReadRegData();
        /* Idea is this:   when checking on a software with a null service tag, initial api error is 500 for talking about that software.
         * that's okay.   the message and api_message are correct. 
         * 
         * on the second pass, when checking the devices (9,15,16,10, 1) those get initial api_error code of 202.   we found that we can follow 500   
         * with the check on software 1.   the api_msg and status are 202.  the message correctly states UNREGISTERED COMPUTER */
                String serviceTag = findServiceTagForSoftwareType(softwareType);
                // The tag comes from the cached entries and may be "" when none matches. The check
                // still runs in that case, and the API reports the problem in its messages.
                holder.SetGaltenixID(altaId);
                holder.SetSID(serviceTag);
                holder.SetSoftType(softwareType);
                holder.SetApiKey(apiKey);
                string HID = holder.GetHID();
                apiRes = holder.CheckLicense(altaId, serviceTag, softwareType, HID);
                resStr = holder.getParam("message");
                apiStr = NullApiStr(holder.getParam("api_message"));
                if (apiRes == (int)GalsaLix.Billing.RESPID.OK || apiRes == (int)GalsaLix.Billing.RESPID.INSTALLED)
                {
                    ret = 0;
                }
                else if (apiRes == (int)GalsaLix.Billing.RESPID.NULLAPIRESP)
                    ret = -999;
                logger.Debug("Check License:" + softwareType + ":" + DisplayServiceTag(serviceTag) + ":" + apiRes + ":" + resStr + ":" + apiStr);

                // After a successful server check, the modules field of the response is logged. It
                // stays on holder, where GetModulesStr can read it.
                if (ret == 0 && IsServerSoftwareType(softwareType))
                {
                    string str = holder.getParam("modules");
                    logger.Debug("Modules=" + str);
                }
            }
            catch (Exception e) { logger.Error("CheckLicense:" + e.Message, e); }
            return ret;
        }

        /// <summary>
        /// Returns the modules field from the client's last response, so it is only meaningful
        /// after a request that returns one, such as a server licence check.
        /// </summary>
        public string GetModulesStr()
        {
            string modulesStr = holder.getParam("modules");
            return modulesStr;
        }
        /// <summary>
        /// Keeps only the id10, id15 and id16 items, as whole "type:tag" strings. For
        /// "id10:A;id1:B;id15:C" the list is "id10:A" and "id15:C". Null or empty input gives an
        /// empty list.
        /// </summary>
        public IList<string> ParseModulesStr(string modulesStr)
        {
            IList<string> retList = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(modulesStr))
                {
                    char[] sc = { ';' };
                    char[] cc = { ':' };
                    string[] ss = modulesStr.Split(sc);
                    foreach (string s1 in ss)
                    {
                        string[] repsToSid = s1.Split(cc);
                        // Items need a type starting with "id" and a non-empty tag, the same rule
                        // ReadRegData uses.
                        if (repsToSid.Length >= 2 && repsToSid[0].StartsWith("id") && repsToSid[1].Length > 0)
                        {
                            int itype = SoftwareUsed.IT_OTHER;
                            switch (repsToSid[0])
                            {
                                case "id10":
                                case "id15":
                                case "id16": retList.Add(s1); break;  /* everything else is station specific */
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("ParseModulesStr:" + e.Message, e);
            }
            return retList;
        }
        /// <summary>
        /// Adds each new "module:tag" item in str to lModules and returns that same list. str must
        /// not be null, because its length is read before any check.
        /// </summary>
        protected IList<OtherModule> ProcessModulesString(string str, bool fromReg)
        {
            const char MASTERCHR = ';';
            const char SLAVECHR = ':';

            int i, l = str.Length;
            int startTestPos, endTestPos;
            startTestPos = endTestPos = 0;
            // Only a segment that ends with ';' is handled, so "id10:AB;id15:CD" gives only id10
            // and "id10:AB;id15:CD;" gives both.
            for (i = 0; i < l; i++)
            {
                if (str[i] == MASTERCHR)
                {
                    int curTestLen = (i - startTestPos);
                    // Empty segments, such as those from ";;", are skipped, and the start position
                    // is left where it was.
                    if (curTestLen < 1) continue;
                    string st = str.Substring(startTestPos, curTestLen);
                    int j = st.IndexOf(SLAVECHR);
                    // The first ':' must be neither the first nor the last character, so ":AB" and
                    // "AB:" are both ignored. For "id10:AB", j is 4, the module is "id10" and the
                    // tag is "AB".
                    if (j > 0 && j < (curTestLen - 1))
                    {
                        int ix;
                        string module = st.Substring(0, j);
                        string sid = st.Substring(j + 1);
                        // Linear, ordinal search for an existing entry with the same name and tag.
                        // ix ends equal to Count when none is found.
                        for (ix = 0; ix < lModules.Count; ix++)
                        {
                            if (string.Compare(lModules[ix].moduleName, module) == 0 &&
                                string.Compare(lModules[ix].serviceTag, sid) == 0)
                            {
                                break;
                            }
                        }
                        if (ix >= lModules.Count)
                        {
                            lModules.Add(new OtherModule(module, sid, fromReg));
                            // Adding a module that did not come from the registry source sets the
                            // static save flag.
                            if (!fromReg)
                                Altadll.OtherModule.mustSaveModule = true;
                        }
                    }
                    // The next segment starts after this ';'.
                    startTestPos = i + 1;
                }
            }
            // The returned list is the instance's own lModules, so changes the caller makes show
            // up in later calls.
            return lModules;
        }

        

        #endregion

        #region Locations

        /// <summary>
        /// Asks API for a new Location to be created
        /// </summary>
        /// <param name="newLocation"></param>
        /// <param name="mAltaId"></param>
        /// <param name="mApiKey"></param>
        /// <returns></returns>
        public string AddLocation(string newLocation, string mAltaId, string mApiKey)
        {

            /* returns locationID for success - empty string if failed */
            string ret = "";
            // Returns the new location id only if api_message does not contain "fail" and the id
            // parses to an integer greater than 0. "42" gives "42", "0" is logged and gives "",
            // and text that is not a number gives "".
            try
            {
                this.ReadRegData();
                holder.SetGaltenixID(mAltaId);
                holder.SetApiKey(mApiKey);
                holder.GetHID();    // returns hid, but we just needs it to initialize api msg
                logger.Debug("addlocation:" + mAltaId + ":" + MaskSecret(mApiKey) + ":" + newLocation);
                string locnId = holder.addLocation(mAltaId, mApiKey, newLocation);
                string suc = holder.getParam("success");
                string msg = holder.getParam("message");
                string apiMsg = holder.getParam("api_message");
                logger.Debug(String.Format(" ADD LOCN  success={0} msg={1} api_msg={2} locnId={3}", suc, msg, apiMsg,locnId));
                // An empty api_message counts as success, and only the word "fail" in it marks a
                // failure.
                bool itWorked = true;
                if (!string.IsNullOrEmpty(apiMsg))
                {
                    if (apiMsg.ToLower().IndexOf("fail") >= 0)
                        itWorked = false;
                }
                if (itWorked && !string.IsNullOrEmpty(locnId))
                {
                    int locnInt;
                    if (int.TryParse(locnId, out locnInt))
                    {
                        if (locnInt > 0)
                            ret = locnId;
                        else
                        {
                            logger.Debug("ERROR:Add locationId=0");
                        }
                    }
                }
            
            }
            catch (Exception e) { logger.Error("AddLocation:" + e.Message, e); }
            return ret;
        }

        /// <summary>
        /// Searches the list built by GetLocations with an exact, case-sensitive id match. It
        /// returns "" when the list is empty or nothing matches.
        /// </summary>
        public string FindLocnName(string locnId)
        {
            string locName = "";
            if (locations.Count > 0)
            {
                foreach (LocId li in locations)
                {
                    if (li.id == locnId)
                    {
                        locName = li.name; break;
                    }
                }
            }
            return locName;
        }
        /// <summary>
        /// asks api to return list of locations, makes list of locations
        /// 
        /// </summary>
        /// <param name="regKeyStrAltaId"></param>
        /// <param name="regKeyStrApiKey"></param>
        /// <param name="softwareTypeStr"></param>
        /// <returns></returns>
        public string GetLocations(string regKeyStrAltaId, string regKeyStrApiKey, string softwareTypeStr)
        {
            // Replaces the cached locations with a fresh API list and returns the raw string, or
            // "" when the call fails.
            string origLocations = "";
            try
            {
                this.ReadRegData();
                // Old results are cleared before the request, so a failed call leaves both caches
                // empty.
                if (this.locationStr.Length > 0 || this.locations.Count > 0)
                {
                    this.locationStr = "";
                    this.locations.Clear();
                }
                // Empty arguments fall back to the cached AltId, ApiKey and server type that
                // ReadRegData loaded.
                if (string.IsNullOrEmpty(regKeyStrAltaId)) regKeyStrAltaId = altaId;
                if (string.IsNullOrEmpty(regKeyStrApiKey)) regKeyStrApiKey = apiKey;
                if (string.IsNullOrEmpty(softwareTypeStr)) softwareTypeStr = serverIdType;
                holder.SetGaltenixID(regKeyStrAltaId);
                holder.SetSoftType(softwareTypeStr);
                holder.SetApiKey(regKeyStrApiKey);
                logger.Debug(String.Format("GetLocn:{0}!{1}:{2}", regKeyStrAltaId, softwareTypeStr, MaskSecret(regKeyStrApiKey)));
                // The type passed is read back from the client right after SetSoftType, so it is
                // the value just set.
                int res = holder.getLocations(regKeyStrAltaId, holder.GetSoftType(), regKeyStrApiKey);
                if (res == (int)Billing.RESPID.OK || res == (int)Billing.RESPID.INSTALLED)
                {
                    locationStr = origLocations = holder.getParam("locations");
                    logger.Debug("Got locations(" + origLocations + ")");
                    char[] masterCh = { ';' }, idLocSepCh = { ':' };
                    // Each item is split on ':' and needs at least three parts. Part 0 is the id
                    // and part 2 the name, so "5:x:Main;7:y:Annex" gives (5,Main) and (7,Annex),
                    // and shorter items are dropped.
                    string[] locns = origLocations.Split(masterCh);
                    locations.Clear();
                    foreach (string s in locns)
                    {
                        string[] idloc = s.Split(idLocSepCh);
                        if (idloc.Length > 2)
                            locations.Add(new LocId(idloc[0], idloc[2]));
                    }
                }
                else
                {
                    logger.Debug("   GetLocn:returned:" + res + " "+holder.getParam("message")+" "+holder.getParam("api_message"));
                }
            }
            catch (Exception e) { logger.Error("Crash GetLocations:" + e.Message+" "+e.StackTrace); }
            // On failure this is still "", because it is only assigned when the response is OK or
            // INSTALLED.
            return origLocations;
        }
        #endregion
    }

}
