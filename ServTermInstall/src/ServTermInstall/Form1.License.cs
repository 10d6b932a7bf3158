/*
 * Runs the licensing and install steps of an installer form: it fetches and unpacks an
 * uninstaller, checks account credentials against a remote API, registers a server or terminal
 * install with a chosen location, creates shortcuts and shows the final success or failure page.
 * The install methods share the form's setupFailed flag and the mAltaId, mAltaKey, mLocnStr and
 * mLocnName fields. DoAPIServerInstall fills these from prompts, the registry and the ini file,
 * and DoAPIServerTermInstall reads mAltaId, mAltaKey and mLocnStr, so they must be set before it
 * runs. Results are saved twice: to registry values through IxraNor.RegAccess and to the ACONN
 * section of the ini file, which WriteIni rewrites after each group of changes. Each worker method
 * returns a bool, advances an istep counter and logs that counter on exception so the failing step
 * can be found.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices; // for COM
using WelbeTix;
using Dotnetrix_Samples;
using log4net;

using ServTermInstall;

namespace ServTermInstall
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Unpacks uninstall.zip into a HULAUNINST folder under TEMP, or under C:\TEMP when TEMP is
		/// unset, then records the path with SavePathToInstaller. ZipWinSetup downloads the archive
		/// when fromServer is true or when the app's install folder has no local copy. Returns true
		/// only when unzipping succeeded. A failed download or unzip sets setupFailed; an exception
		/// only logs the istep reached.
		/// </summary>
		private bool DoGetUninstaller(bool fromServer)
		{
		  bool ret = false;
		  int istep = 0;
		  try
		  {
			logger.Debug("Getting uninstaller");
			string fn = "uninstall.zip";
			string zipPath = Path.Combine(Hula.Paths.AppRootDir, @"install\5_0_0_0\" + fn);                            
			string tmp = Environment.GetEnvironmentVariable("TEMP");  
			if(string.IsNullOrEmpty(tmp)) tmp = "C:\\TEMP";
			string tmpDir = Path.Combine(tmp, "HULAUNINST");
			string uninst = Path.Combine(tmpDir, fn);
			istep = 10;
			// A previous run leaves uninstall.zip in the temp folder, so the whole folder is
			// removed with DelRd before it is recreated and filled again.
			if (TalroLor.MyIO.DoesFileExist(uninst))
			{
			  DelRd(tmpDir);
			}
			istep = 20;
			if (!Directory.Exists(tmpDir))
			{
			  Directory.CreateDirectory(tmpDir);
			}		
			istep = 25;
			ZipWinSetup ws = new ZipWinSetup(fn);  
			bool isDown = false;
			if (fromServer) isDown = true;
			else
			{
			  if(!TalroLor.MyIO.DoesFileExist(zipPath)) isDown = true;
			}
			if (isDown)
			{
			  if (!ws.downLoad()) setupFailed = true;  
			}
			// setupFailed is a shared form field, so a failure left by an earlier step also skips
			// the unzip here.
			if (!setupFailed)
			{
			  istep = 30;
			  if (!UnzipFile(zipPath, tmpDir, ""))
			  {
				setupFailed = true;
			  }
			  else
			  {              
				logger.Debug(" Got the uninstaller");
				istep = 40;             
				SavePathToInstaller(uninst);
				ret = true;
			  }
			}
		  }
		  catch (Exception ex)
		  {
			logger.Error("DoGetUninstaller: " + istep + ":" + ex.Message,ex);
		  }
		  return ret;
		}

		/// <summary>
		/// The credentials count as valid when GetAPIKey returns a non-empty key that is neither
		/// "null" nor "fail" in any letter case. Any exception counts as invalid, and the key
		/// itself is not stored.
		/// </summary>
		private bool DoAPIValidatePassword(string altaId, string altaPass)
		{
		  bool ret = false;
		  try
		  {
			Altadll alta = new Altadll();
			string altaKey = alta.GetAPIKey(altaId, altaPass);
			if (!string.IsNullOrEmpty(altaKey) && (altaKey.ToLower()) != "null" && (altaKey.ToLower()) != "fail")
			{
			  ret = true;
			}
		  }
		  catch (Exception ex)
		  {
			logger.Error("DoAPIValidatePassword():" + ex.Message, ex);
		  }
		  return ret;
		}

		/// <summary>
		/// Registers this machine as the server install. It loads stored registration data, gets an
		/// API key for mAltaId if none is held, and refuses when the registry holds a different ID
		/// or key. It then asks for locations. A valid stored location makes this a reinstall of
		/// the stored server SID. Otherwise a location is taken from the ini file, picked from a
		/// list or created, then saved before Install is called. The outer while loop exists so the
		/// failure branches can continue with another location; every other path reaches the break.
		/// </summary>
		private bool DoAPIServerInstall()
		{			
		  bool ret = false;
		  bool doReinstall = false;
		  bool reselect = false;
		  bool reenter = false;
		  int istep = 0;
		  try
		  {			
			Altadll alta = new Altadll();
			alta.ReadRegData();
			istep = 10;
			ListLogMsg("*** Getting API KEY");
			StatusMsg("Checking API Key");
			// A blank ID only marks failure; the later steps are skipped through setupFailed
			// rather than by returning here.
			if (string.IsNullOrEmpty(mAltaId))
			{
			  logger.Debug("Blank Alta Id");
			  MessageBox.Show("Blank alta Id");
			  setupFailed = true;
			}
			istep = 20;
			if (!setupFailed)
			{
			  if (string.IsNullOrEmpty(mAltaKey))
			  {
				// The key is requested only when mAltaKey is empty, using regAltaPassword; a key
				// already held is kept as is.
				mAltaKey = alta.GetAPIKey(mAltaId, regAltaPassword);
				if(alta.isNullApiResp(mAltaKey)) 
				{
					ListLogMsg("Failed to get API Key");
					MessageBox.Show("Cannot get API key\nVerify the Lanritec ID\nand the password you entered\nMake sure caps lock is off\nMake sure the control or alt key is not stuck\n\nHave you created an Lanritec account?");
					setupFailed = true;
				}
			  }			 
			}
			istep = 30;
		  if (!setupFailed)
			{
			  // Altadll.altaId is static and filled by ReadRegData. A stored ID that differs from
			  // the entered one refuses the install; an empty stored ID lets any ID through.
			  if (!string.IsNullOrEmpty(Altadll.altaId))
				{
				  if (string.Compare(mAltaId, Altadll.altaId) != 0)
				  {
					logger.Debug("Installing w/ different ID:" + Altadll.altaId);
					MessageBox.Show("Cannot reinstall with different ID");
					setupFailed = true;
				  }
				}
			}
			istep = 40;
			if (!setupFailed)
			{
			  // regApiKey takes the new key before the comparison, so it holds that key even when
			  // a mismatch then fails setup.
			  regApiKey = mAltaKey;
			  if (!string.IsNullOrEmpty(Altadll.apiKey))
				{
				  if (string.Compare(regApiKey, Altadll.apiKey) != 0)
				  {
					setupFailed = true;
					logger.Debug("Installing with different apikeys");
					MessageBox.Show("Error!  Apikey in registry does not match returned api key");
				  }
				}
			}			
			istep = 60;
			string idType = "";
			string resp = "";
			bool forceLoc = false;
			if (!setupFailed)
			{
			  idType = Altadll.serverIdType;
			  // With no stored id type, "id9" is used, the same type the fresh install below
			  // sends.
			  if (string.IsNullOrEmpty(idType)) idType = "id9";
			  istep = 65;			 
			  ListLogMsg("*** checking location");
			  StatusMsg("Checking location");
			  // resp is kept for the selection step, where an empty response means a new location
			  // must be created, just like an empty locations list.
			  resp = alta.GetLocations(mAltaId, mAltaKey, idType);
			  istep = 70;
			  // A stored location id that is not an integer of at least 1, for example "0" or
			  // "abc", is cleared and forceLoc is set. The ini location is then ignored and the
			  // user must choose or create one.
			  mLocnStr = Altadll.locnId;
			  if (!string.IsNullOrEmpty(mLocnStr))
			  {
				int testChk = 0;
				bool chkOk = Int32.TryParse(mLocnStr, out testChk);
				if (chkOk)
				{
				  if (testChk < 1)
				  {
					logger.Debug("Bad location string value (LT 1):" + mLocnStr + " Requiring location entry");
					mLocnStr = "";
					forceLoc = true;
				  }
				}
				else
				{
				  logger.Debug("Bad location string value:" + mLocnStr + " Requiring location entry");
				  mLocnStr = "";
				  forceLoc = true;
				}
			  }
			  // A location id that survived the checks marks this run as a reinstall; the name is
			  // looked up only for the message.
			  if (!string.IsNullOrEmpty(mLocnStr))
			  {				
				doReinstall = true;
				istep = 80;
				mLocnName = alta.FindLocnName(mLocnStr);
				ListLogMsg("Reinstall for " + mLocnStr + ":" + mLocnName);
				MessageBox.Show("REINSTALL FOR\n*** " + mLocnName + " ***", "REINSTALL");				
			  }
			}
			istep = 120;
			// In test DLL mode the tester may force the location prompt even on a reinstall.
			if (doReinstall && isTestDllMode)
			{
			  if (TalroLor.MyMessages.GetYesNoPrompt("Test select location?", "")) reselect = true;
			}
			while (true)
			{
			  // This branch runs on a fresh install, on a test reselect, or after a failed
			  // reinstall set reenter. A plain reinstall goes straight to authorization with the
			  // stored location.
			  if (!doReinstall || reselect || reenter)
			  {
				// prompt for a location					   
				ListLogMsg("*** getting location from user");
				string locnStr = "";
				if (!forceLoc)
				{
				  locnStr = iniFile.IniReadValue("ACONN", "LOCN");
				}
				else
				{
				  mLocnStr = mLocnName = "";
				}
				// The ini location is reused without a prompt only when the registry also holds
				// LocnId and neither reselect nor reenter is set. The failure branches below clear
				// both LocnId and the ini LOCN, so a retry falls through to the prompt.
				if (!isEmptyString(locnStr) && !reselect && IxraNor.RegAccess.Check("LocnId") && !reenter)
				{
				  // we have a previously used location - so use it, skip prompt
				  istep = 150;
				  mLocnStr = locnStr;
				  mLocnName = iniFile.IniReadValue("ACONN", "LOCA_NAME");
				  if (mLocnName == null) mLocnName = "";
				  MessageBox.Show("Using previous location:\n" + mLocnStr + ":" + mLocnName);
				}
				else
				{
				  // no previous used location or we want to reselect or reenter
				  istep = 200;
				  bool createLocn = false;
				  int selection = -1;
				  mLocnStr = "";
				  // reenter is cleared here so one failed reinstall forces only one new prompt.
				  reenter = false;
				  if (resp.Length < 1 || alta.locations.Count < 1)
				  {
					// no locations yet, create a new one
					createLocn = true;
				  }
				  else
				  {
					// we have at least 1 location
					if (alta.locations.Count == 1)
					{
					  // When only one, use it - no selection needed
					  mLocnStr = alta.locations[0].id;
					  // With exactly one location there is nothing to choose, so its id and name
					  // are taken directly.
					  mLocnName = alta.locations[0].name;
					}
					else
					{
					  // Let user choose a location					 
					  istep = 250;
					  // Repeats until the user picks a row, agrees to create a new location, or
					  // cancels setup. Declining both questions shows the list again. A negative
					  // GetSelection means nothing was chosen.
					  while (true)
					  {
						SelectLocation form1 = new SelectLocation();
						form1.SetLocations(alta.locations);
						form1.ShowDialog();
						selection = form1.GetSelection();
						form1.Dispose();
						if (selection < 0)
						{
						  if (TalroLor.MyMessages.GetYesNoPrompt("You did not select a location.\nDo you want to create a new one?", ""))
						  {
							ListLogMsg("Wants to create another location");
							createLocn = true;
							break;
						  }
						  else
						  {
							if (TalroLor.MyMessages.GetYesNoPrompt("Cancel setup?", ""))
							{
							  setupFailed = true;
							  break;
							}
						  }
						}
						else
						{
						  istep = 280;
						  mLocnStr = alta.locations[selection].id;
						  mLocnName = alta.locations[selection].name;
						  logger.Debug("Selected :" + mLocnStr + ":" + mLocnName);
						  break;
						}
					  }
					}
				  }
				  istep = 300;
				  if (!setupFailed && createLocn)
				  {
					// need a location, create a new location
					string enteredLocn;
					// DoEnterNewLocation supplies the new location id; on failure setup stops
					// without saving anything.
					if (!DoEnterNewLocation(out enteredLocn))
					{
					  setupFailed = true;
					  logger.Debug("Failed to enter new location");
					}
					else
					{
					  istep = 320;
					  mLocnStr = enteredLocn;
					  mLocnName = alta.FindLocnName(mLocnStr);
					}
				  }
				  istep = 340;
				  // Credentials and location go to the registry and the ACONN ini section before
				  // the server call, so they are kept even if Install or Reinstall then fails. The
				  // failure branches remove the location again.
				  if (!setupFailed)
				  {
					// Save our credentials - it worked - good enough
					IxraNor.RegAccess.Put("AltId", mAltaId);
					IxraNor.RegAccess.Put("ApiKey", mAltaKey);
					IxraNor.RegAccess.Put("LocnId", mLocnStr);
					IxraNor.RegAccess.Put("LocNam", mLocnName);
					tbLocn.Text = tbLocn2.Text = mLocnStr;
					istep = 350;
					iniFile.IniWriteValue("ACONN", "ALTAID", mAltaId);
					iniFile.IniWriteValue("ACONN", "APK", mAltaKey);
					iniFile.IniWriteValue("ACONN", "LOCN", mLocnStr);
					iniFile.IniWriteValue("ACONN", "LOCA_NAME", mLocnName);
					iniFile.WriteIni(iniFname, true); // do with saveAs
				  }
				}
			  }
			  // By now we should have an mAltaId, mAltaKey, mLocnStr if things worked!
			  istep = 500;			 
			  ListLogMsg("*** Check server authorization");
			  if (!setupFailed)
			  {			 
				istep = 520;
				StatusMsg("Validating install");
				Application.DoEvents();
				// A reinstall sends the stored server id type and SID. A fresh install sends the
				// ID, key, type "id9" and the chosen location, and gets back a new service tag.
				if (doReinstall)
				{
				  istep = 550;
				  logger.Debug("REINSTALL :" + Altadll.serverIdType + ":" + Altadll.serverSID);
				  int ret3;
				  int responseCode3;						  
				  ret3 = alta.Reinstall(Altadll.serverIdType, Altadll.serverSID, out responseCode3, out resp);
				  logger.Debug("  =" + ret3 + ":" + responseCode3 + ":" + resp);
				  // A nonzero ret3 is failure. The stored location is removed from the registry
				  // and the ini file so the next run does not reuse it. If the user agrees to pick
				  // another now, the flags switch to a fresh install with a forced prompt and the
				  // loop repeats.
				  if (ret3 != 0)
				  {
					logger.Debug("Server reinstall FAILED");
					MessageBox.Show("Reinstall failed" + resp);
					setupFailed = true;				
					// Remove location
					IxraNor.RegAccess.DeleteKey("LocnId");                
					IxraNor.RegAccess.DeleteKey("LocNam");
					logger.Debug("Location removed - message to user to pick different location next time");
					MessageBox.Show("Please rerun the install and select a different location\nYou can use a location that was used on this same exact computer\nor a location that has not been used before");

					// remove from ini file
					iniFile.IniWriteValue("ACONN", "LOCN", "");
					iniFile.IniWriteValue("ACONN", "LOCA_NAME", "");
					iniFile.WriteIni(iniFname, true); // do with saveAs

					if (TalroLor.MyMessages.GetYesNoPrompt("Do you want to select a different location now?", ""))
					{
					  logger.Debug("Will retry reinstall w/ another location");
					  reenter = true;
					  doReinstall = false;
					  setupFailed = false;
					  continue;       // retry with another location
					}
				  }
				  else
				  {
					logger.Debug("Server reinstalled");
					ret = true;
				  }
				}
				else
				{
				  int ret4;
				  int responseCode4;						  
				  string xserno;
				  string idType4 = "id9";				  
				  istep = 560;
				  logger.Debug("INSTALL:" + mAltaId + ":***:" + mLocnStr);
				  ret4 = alta.Install(mAltaId, mAltaKey, idType4, mLocnStr, out responseCode4, out resp, out xserno);
				  logger.Debug("  =" + ret4 + ":" + responseCode4 + ":" + resp +":"+xserno);
				  // Install returns 0 on success and hands back the new service tag in xserno.
				  if (ret4 == 0)
				  {
					istep = 600;								  
					// The new service tag becomes the static server SID, but the ini SERNO is
					// taken from the tbSerNo text box, not from xserno.
					Altadll.serverSID = xserno;					
					iniFile.IniWriteValue("ACONN", "SERNO", tbSerNo.Text.Trim());
					iniFile.IniWriteValue("ACONN", "APK", mAltaKey);
					iniFile.WriteIni(iniFname, true); // do with saveAs
					istep = 650;
					// The terminal record "1" for type "id9" is read, updated with this install's
					// result code, hardware id and service tag, and written back. Its check time
					// is reset to 0.
					string term = "1";
					string termData = IxraNor.RegAccess.GetTermData(term, idType4);
					BralaVel.SoftwareTag swt = new BralaVel.SoftwareTag(termData);
					int hoursSince = swt.HoursSinceLastCheck();
					swt.software = idType4;
					swt.isManual = 0;
					swt.lastResult = responseCode4;
					swt.unixLastCheckTime = 0;						
					swt.hIdStr = alta.GetHID();
					swt.ServiceTag = xserno;					
					string swtData = swt.SpliceIniData();
					istep = 700;
					IxraNor.RegAccess.PutTermData(term, idType4, swtData);
					// Fixed registry values are written: SerlNo, and NTrms set to
					// MAX_FREE_TERMNUM.
					IxraNor.RegAccess.Put("SerlNo", "12345");
					int maxRegTerms = MAX_FREE_TERMNUM;
					IxraNor.RegAccess.Put("NTrms", maxRegTerms.ToString());
					logger.Debug("Server installed");
					ret = true;
				  }
				  else
				  {
					logger.Debug("Server install failed " + resp+
					  "   Key reused from another computer??");
					MessageBox.Show("Install failed" + resp+"\nMaybe you previously installed with credentials\n(AltametricId+Password+Location)\nyou have used on another computer?");
					// The account ID and API key are removed only when no software tags remain
					// after re-reading the registry, so a machine holding other licensed items
					// keeps its credentials. The location is removed in every case.
					alta.ReadRegData();	
					if (!alta.hasSoftwareTags())
					{
					  IxraNor.RegAccess.DeleteKey("AltId");                
					  IxraNor.RegAccess.DeleteKey("ApiKey");
					  iniFile.IniWriteValue("ACONN", "ALTAID", "");
					  iniFile.IniWriteValue("ACONN", "APK", "");

					}
					IxraNor.RegAccess.DeleteKey("LocnId");                
					IxraNor.RegAccess.DeleteKey("LocNam");
					alta.ClearRegData();
					alta.ReadRegData();
					iniFile.IniWriteValue("ACONN", "LOCN", "");
					iniFile.IniWriteValue("ACONN", "LOCA_NAME", "");
					iniFile.WriteIni(iniFname, true); // do with saveAs

					// On yes the loop repeats with doReinstall still false. LocnId and the ini
					// LOCN were just cleared, so the user is prompted for a location again.
					if (TalroLor.MyMessages.GetYesNoPrompt("Select a different location?", ""))
					{
					  logger.Debug("Will reselect a location");
					  continue;       // retry with another location
					}					
					
				  }
				}
				// Reached whenever no retry was taken; it ties the shared setupFailed flag to this
				// method's result.
				setupFailed = !ret;				
			  }			 
			  break;
			}
		  }
		  catch (Exception ex)
		  {
			logger.Error("DoAPIServerInstall: xstep=" + istep + ":" + ex.Message, ex);
		  }
		  return ret;
		}

		/// <summary>
		/// Registers terminal "1" under the "id1" station type. When HasSoftwareLicense finds an
		/// existing license, the terminal is reinstalled with the lastValdSvTag service tag.
		/// Otherwise it is installed with mAltaId, mAltaKey and mLocnStr, which must already be
		/// set. Failure sets setupFailed and shows a message box.
		/// </summary>
		private bool DoAPIServerTermInstall()
		{
		  bool ret = false;
		  int istep = 0;
		  try
		  {
			istep = 10;
			Altadll alta = new Altadll();
			alta.ReadRegData();
			string idStr = "1";
			bool isUpdate = false;
			string station = "id1";
			if (HasSoftwareLicense(idStr, station)) isUpdate = true;
			if (isUpdate)
			{			  
			  istep = 50;				 
			  string svTag = lastValdSvTag;				
			  logger.Debug("Reinstall station:" + DisplayServiceTag(svTag));
			  int ret3;
			  int responseCode3;
			  string resp;						  
			  ret3 = alta.Reinstall(station, svTag, out responseCode3, out resp);
			  logger.Debug(" ...=" + ret3 + ":" + responseCode3 + ":" + resp);
			  isUpdate = true;
			  if (ret3!= 0)
			  {
				setupFailed = true;
				logger.Debug("Terminal reinstall FAILED");
				MessageBox.Show("Could not reinstall terminal");                
			  }
			  else
			  {
				logger.Debug("Terminal reinstalled");
				ret = true;
			  }
			}
			else
			{
			  istep = 200;
			  int ret2;
			  int responseCode2;
			  string resp2;
			  string svTag2;

			  logger.Debug("Install station:"+mAltaId+":***:"+mLocnStr);
			  ret2 = alta.Install(mAltaId, mAltaKey, station, mLocnStr, out responseCode2, out resp2, out svTag2);
			  logger.Debug(" ...=" + ret2 + ":" + responseCode2 + ":" + resp2);
			  if (ret2 != 0)
			  {
				setupFailed = true;
				logger.Debug("Terminal INSTALL FAILED");
				MessageBox.Show("Could not install terminal");
			  }
			  else
			  {
				// On success the station's terminal record is updated the same way as the
				// server's: result code, hardware id and returned service tag, with the check time
				// reset to 0.
				ret = true;
				logger.Debug("Terminal installed");			   
				string term = "1";
				string termData = IxraNor.RegAccess.GetTermData(term, station);
				istep = 250;
				BralaVel.SoftwareTag swt = new BralaVel.SoftwareTag(termData);
				int hoursSince = swt.HoursSinceLastCheck();
				swt.software = station;
				swt.isManual = 0;
				swt.lastResult = responseCode2;
				swt.unixLastCheckTime = 0;					
				swt.hIdStr = alta.GetHID();
				swt.ServiceTag = svTag2;				
				string swtData = swt.SpliceIniData();
				istep = 300;
				IxraNor.RegAccess.PutTermData(term, station, swtData);
			  }
			}			
		  }
		  catch (Exception ex)
		  {
			logger.Error("DoAPIServerTerminalInstall:" + istep.ToString() + ":" + ex.Message, ex);
		  }
		  return ret;
		}

		/// <summary>
		/// Creates links for each installed program. Connector, Desktop and the server-only
		/// programs get startup and start-menu links. Print Server gets desktop, startup and
		/// start-menu links. POS gets desktop and start-menu links but no startup entry. The
		/// server-only programs and two web links are added only when forServer is true.
		/// MakeShortCut's result is ignored, so this returns true unless an exception escapes.
		/// </summary>
		private bool MakeShortCuts(bool forServer)
		{
		  bool ret = false;
		  try
		  {			
			string appPath = Path.Combine(appRootDir, "Connector\\");
			string target = Path.Combine(appPath, "BralaVel.exe");
			bool doDesktop = true;
			bool doStartup = true;
			bool doProgramFiles = true;
			string shortcutLink = "Connector.lnk";
			string shortcutDesc = "HulaPOS Connector";			
			MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, false, doStartup, doProgramFiles);		

			// ConcatPaths and ConcatPathToFilename add "/" where a separator is missing, unlike
			// the Path.Combine calls around them.
			appPath = ConcatPaths(appRootDir, "Desktop\\");
			target = ConcatPathToFilename(appPath, "desktop.exe");
			shortcutLink = "Desktop.lnk";
			shortcutDesc = "HulaPOS Desktop";
			MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, !doDesktop, doStartup, doProgramFiles);

			if (forServer)
			{
			  appPath = Path.Combine(appRootDir, "HulaPOSServer\\");
			  target = Path.Combine(appPath, "HulaPOSServer.exe");
			  shortcutLink = "Server.lnk";
			  shortcutDesc = "HulaPOS Server";
			  MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, false, doStartup, doProgramFiles);
			}

			if (forServer)
			{
			  appPath = Path.Combine(appRootDir, "CCAServer\\");
			  target = Path.Combine(appPath, "CCAServer.exe");
			  shortcutLink = "CCA.lnk";
			  shortcutDesc = "HulaPOS CCA Server";
			  MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, false, doStartup, doProgramFiles);
			}

			appPath = Path.Combine(appRootDir, "PrintServer\\");
			target = Path.Combine(appPath, "PrintServer.exe");
			shortcutLink = "PrintServer.lnk";
			shortcutDesc = "HulaPOS Print Server";
			MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, doDesktop, doStartup, doProgramFiles);
			
			appPath = Path.Combine(appRootDir, "HulaPosGui\\");
			target = Path.Combine(appPath, "Wpos.exe");
			shortcutLink = "POS.lnk";
			shortcutDesc = "HulaPOS POS";
			MakeShortCut(forServer, appPath, target, shortcutLink, shortcutDesc, doDesktop, false, doProgramFiles);

			// Hula doc shortcut
			if (forServer)
			{                            
			  urlShortcutToDesktop("Hula Docs", "http://docs.posvendor.example");              
			  urlShortcutToDesktop("Hula Support", "http://cloud.posvendor.example/account/support");
			}
			ret = true;
		  }
		  catch (Exception ex)
		  {
			logger.Error("Create shortcuts:" + ex.Message, ex);
		  }
		  return ret;
		}

		/// <summary>
		/// Writes a minimal .url internet-shortcut file. It goes on the current user's desktop when
		/// isWin7 is set, else on the all-users desktop path. StreamWriter overwrites any existing
		/// file of that name.
		/// </summary>
		private void urlShortcutToDesktop(string linkName, string linkUrl)
		{					
		  string sourcePath;
		  if (isWin7) sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		  else
		  {
			sourcePath = TalroLor.StartupLinkUtil.allUserDesktopPath;
		  }		  
		  using (StreamWriter writer = new StreamWriter(sourcePath + "\\" + linkName + ".url"))
		  {
			writer.WriteLine("[InternetShortcut]");
			writer.WriteLine("URL=" + linkUrl);
			writer.Flush();
		  }
		}
		/// <summary>
		/// Each of the three flags places the same link in a different folder. isWin7 selects the
		/// per-user desktop and startup folders and the win7 programs path; otherwise the all-user
		/// paths and the XP programs path are used. The start-menu link goes into a fixed subfolder
		/// created on demand. An empty programs path skips that link silently. Returns false only
		/// when an exception is caught and logged.
		/// </summary>
		private bool MakeShortCut(bool forServer, string appPath, string target, string shortcutLink, string shortcutDesc, bool doDesktop, 
		  bool doStartup, bool doProgramFiles)
		{
		  bool ret = false;		    
		  try
		  {
			if (doDesktop)
			{
			  string sourcePath;
			  if (isWin7) sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			  else
			  {           
				sourcePath = TalroLor.StartupLinkUtil.allUserDesktopPath;
			  }			 
			  TalroLor.StartupLinkUtil.CreateShortcut(sourcePath, shortcutLink, target, shortcutDesc);
			}
			// put into startup folder to startup w/ system boot
			if (doStartup)
			{
			  string sourcePath;
			  if (isWin7) sourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Startup); 
			  else
			  {
				sourcePath = TalroLor.StartupLinkUtil.allUserStartUpPath;                
			  }			  
			  TalroLor.StartupLinkUtil.CreateShortcut(sourcePath, shortcutLink, target, shortcutDesc);
			}
			if (doProgramFiles)
			{
			  // Makes a start menu Hula POS menu entry...
			  string startMenuPath = null;
			  if (isWin7) startMenuPath = TalroLor.StartupLinkUtil.win7Programs;
			  else startMenuPath = TalroLor.StartupLinkUtil.xpPrograms; 
			  if (!string.IsNullOrEmpty(startMenuPath))
			  {								
				string startMenuDir = Path.Combine(startMenuPath, "HulaPOS");
				if (!Directory.Exists(startMenuDir)) Directory.CreateDirectory(startMenuDir);
				TalroLor.StartupLinkUtil.CreateShortcut(startMenuDir, shortcutLink, target, shortcutDesc);
			  }
			}
			ret = true;
		  }
		  catch(Exception ex)
		  {
			logger.Error("MakeShortCut exception:"+ex.Message+" "+appPath+" "+target+" "+shortcutLink+" "+shortcutDesc,ex);
		  }
		  return ret;
		}
		/// <summary>
		/// Shows tab 7 and sets its banner by mode. Test mode reports testDllStatus and offers only
		/// Restart Later. A real failure shows a red FAIL and hides both restart buttons. Success
		/// hides btnDone2. The label is then centred: a 600-wide tab control and a 200-wide label
		/// give Left = (600 - 200) / 2 = 200.
		/// </summary>
		private void SetTabPageSuccessOrFail()
		{
		  SelectTabPage(7);
		  if (isTestDllMode)
		  {
			if (testDllStatus)
			{
			  lbSuccessOrFail.Text = "*** TEST API SUCCESS ***";
			}
			else
			{
			  lbSuccessOrFail.Text = "*** TEST API FAIL ***";
			}
			btnRestartLater.Visible = true;
			btnRestartNow.Visible = false;
			LogStatusMsg("TEST IS " + (testDllStatus ? "SUCCESS" : "FAIL"));
			lbFinalMessage.Text = "";
		  }
		  else if (setupFailed)
		  {
			lbSuccessOrFail.Text = "*** FAIL ***";
			lbSuccessOrFail.ForeColor = Color.Red;
			btnRestartLater.Visible = false;
			btnRestartNow.Visible = false;
			LogStatusMsg("***FAILED***");
			lbFinalMessage.Visible = false;
		  }
		  else
		  {
			btnDone2.Visible = false;
			LogStatusMsg("SUCCESS!");
			lbFinalMessage.Text = "";
		  }
		  int lbWidth = lbSuccessOrFail.Width;
		  int tcWidth = tabControl1.Width;
		  int lbLeft = (tcWidth - lbWidth) / 2;
		  lbSuccessOrFail.Left = lbLeft;
		}

		/// <summary>
		/// Copies logs\ServTermInstall.log, relative to the current directory, into a TEMP folder
		/// at the root of the current drive. The copy's name depends on mode: 3 for uninstall, 2
		/// for terminal install, anything else for server install. A missing source log means
		/// nothing is copied.
		/// </summary>
		public void CopyTheLog(int mode)
		{
		  try
		  {
			string fullTempDir = "\\HulaPOS\\TEMP";
			if (!Directory.Exists(fullTempDir)) Directory.CreateDirectory(fullTempDir);
			string installFn = "ServTermInstall.log";
			string logFn = null;
			if (mode == 3) logFn = "ServTermUninstall.log";
			else if (mode == 2) logFn = "TermInstall.log";
			else logFn = "ServerInstall.log";
			FileInfo fiLog = new FileInfo(@"logs\" + installFn);
			if (fiLog.Exists)
			{
			  string destLogFn = fullTempDir + "\\" + logFn;
			  FileInfo fiOrigLogDest = new FileInfo(destLogFn);
			  // An existing copy is first renamed with its extension replaced by a three-digit
			  // counter, taking the first free number. For example, ServerInstall.log becomes
			  // ServerInstall.000, and on a later run ServerInstall.001. If all 999 numbers are
			  // taken, the old copy is deleted instead so the new copy can still be written.
			  if (fiOrigLogDest.Exists)
			  {
				int i;
				for (i = 0; i < 999; i++)
				{
				  int p = destLogFn.LastIndexOf('.');
				  if (p > 0)
				  {
					string destLogNum = destLogFn.Substring(0, p + 1) + string.Format("{0:000}", i);
					FileInfo fiOrigDestNew = new FileInfo(destLogNum);
					if (!fiOrigDestNew.Exists)
					{
					  fiOrigLogDest.MoveTo(destLogNum);
					  break;
					}
				  }
				}
				if (!(i < 999)) fiOrigLogDest.Delete();  // delete after trying 999 renames - filled up directory!
			  }
			  fiLog.CopyTo(destLogFn);
			}
		  }
		  catch (Exception ex)
		  {
			// Errors here go to a message box, not to the logger.
			MessageBox.Show("Error copying log file" + ex.Message);
		  }
		}
		/// <summary>
		/// The shorter overloads default to no password and status messages shown.
		/// </summary>
		public static bool DoExtract(string extractFrom, string extractPath, string zipFileFilter)
		{
		  return DoExtract(extractFrom, extractPath, zipFileFilter, null, false);
		}
		public static bool DoExtract(string extractFrom, string extractPath, string zipFileFilter, string zipPass)
		{
		  return DoExtract(extractFrom, extractPath, zipFileFilter, zipPass, false);
		}
		/// <summary>
		/// Extracts with SharpZipLib FastZip, applying zipFileFilter to entry names and the
		/// optional password, and keeping empty folders and timestamps. Unless noMsg is set, the
		/// status line shows a time hint by size: over 5,000,000 bytes adds "(2-3 mins)", over
		/// 2,000,000 adds "(1.5 mins)". The line is cleared afterwards. A missing archive shows a
		/// message box and returns false; exceptions are logged and also return false.
		/// </summary>
		public static bool DoExtract(string extractFrom, string extractPath, string zipFileFilter, string zipPass, bool noMsg)
		{
		  bool ret = false;
		  try
		  {
			FileInfo fi = new FileInfo(extractFrom);
			string showZipName = "";
			int i1 = extractFrom.LastIndexOf('/');
			int i2 = extractFrom.LastIndexOf('\\');
			if (i1 < i2) i1 = i2;
			// For "C:\\x\\a.zip" both searches find the last separator, the larger index wins and
			// showZipName becomes "a.zip". With no separator, or one only at index 0, the name
			// stays empty.
			if (i1 > 0) showZipName = extractFrom.Substring(i1 + 1);
			if (fi.Exists)
			{
			  ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			  fastZip.CreateEmptyDirectories = true;
			  fastZip.RestoreDateTimeOnExtract = true;
			  if (zipPass != null) fastZip.Password = zipPass;
			  if (!noMsg)
			  {
				string extractMsg = "Extracting ..." + showZipName;
				if (fi.Length > 5000000) extractMsg += " (2-3 mins)";
				else if (fi.Length > 2000000) extractMsg += " (1.5 mins)";
				myform.StatusMsg(extractMsg);
			  }
			  fastZip.ExtractZip(extractFrom, extractPath, zipFileFilter);
			  if (!noMsg)
			  {
				myform.StatusMsg("");
			  }
			  ret = true;
			}
			else
			{
			  MessageBox.Show("Unzip:" + showZipName + " does not exist");
			}
		  }
		  catch (Exception ex)
		  {
			logger.Debug("Crashed DoExtract:" + ex.Message);
		  }
		  return ret;
		}
		/// <summary>
		/// Extracts zipfile from sourcePath into extractPath, then moves extractPath+unzippedDir to
		/// destDir+unzippedDir. The paths are joined by plain concatenation, so the directory
		/// arguments need trailing separators. If the extracted folder or the destination already
		/// exists, extraction is skipped when instance.AutoNoOnExist is set; otherwise the user is
		/// asked. Returns true unless an exception occurs, even when nothing was extracted or
		/// moved.
		/// </summary>
		public static bool UnzipMove(
		  string zipfile,
		  string sourcePath,        // path to zip file
		  string extractPath,       // temp directory
		  string unzippedDir,       // directory after unzipping, used for move
		  string destDir)           // dest path, used with unzippedDir
		{
		  bool ret = false;
		  string fullZippath = sourcePath + zipfile;
		  string fullUnzipdir = extractPath + unzippedDir;
		  string fileFilter = "";
		  try
		  {
			bool skipExtract = false;
			bool skipMove = false;
			FileInfo fi = new FileInfo(fullZippath);
			if (Directory.Exists(fullUnzipdir))
			{
			  if (instance.AutoNoOnExist)
			  {
				myform.listBox1.Items.Add(extractPath+" already exists. Will not extract");
				skipExtract = true;
			  }
			  else
			  {
				DialogResult result1 =
				  MessageBox.Show(extractPath + " already exists extract again?", "", MessageBoxButtons.YesNo);
				if (result1 != DialogResult.Yes) skipExtract = true;
			  }
			}
			string dest1 = destDir + unzippedDir;
			if (!skipExtract)
			{
			  if (Directory.Exists(dest1))
			  {
				if (instance.AutoNoOnExist)
				{
				  myform.listBox1.Items.Add(extractPath+" already exists. Will not extract");
				  skipExtract = true;
				}
				else
				{
				  DialogResult result1 =
					MessageBox.Show(dest1 + " already exists extract again?", "", MessageBoxButtons.YesNo);
				  if (result1 != DialogResult.Yes) skipExtract = true;
				}
			  }
			}
			if (!skipExtract && fi.Exists && Directory.Exists(extractPath))
			{
			  
			  ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			  fastZip.CreateEmptyDirectories = true;
			  fastZip.RestoreDateTimeOnExtract = true;
			  myform.StatusMsg("Extracting ..." + zipfile);
			  fastZip.ExtractZip(fullZippath, extractPath, fileFilter);
			}

			// An existing destination is deleted recursively only after the user agrees. With
			// AutoNoOnExist set, or a "no" answer, the move is skipped.
			if (Directory.Exists(dest1))
			{
			  if (instance.AutoNoOnExist)
			  {
				myform.listBox1.Items.Add(dest1 + " already exists. Will not overwrite");
				skipMove = true;
			  }
			  else
			  {
				DialogResult result3 =
				  MessageBox.Show(dest1 + " already exists.  Overwrite?", "", MessageBoxButtons.YesNo);
				if (result3 == DialogResult.Yes)
				{                             
				  bool recursive = true;
				  Directory.Delete(dest1, recursive);
				}
				else skipMove = true;
			  }
			}
			// The move needs unzippedDir and destDir longer than one character. It happens only
			// when the destination is absent and the extracted folder exists.
			if (!skipMove && unzippedDir != null && unzippedDir.Length > 1
			  && destDir != null && destDir.Length > 1)
			{
			  if (!Directory.Exists(dest1))
			  {
				if (Directory.Exists(fullUnzipdir))
				  MoveDir(fullUnzipdir, dest1);
			  }
			}
			ret = true;
		  }
		  catch (Exception ex)
		  {
			logger.Debug("UnzipMove: Crashed " + ex.Message);
		  }
		  return ret;
		}
		/// <summary>
		/// Extracts every entry of source into extractToPath, restoring attributes and timestamps,
		/// with an optional password. After WaitLoop(100), success is judged by whether anything
		/// matches extractToPath\*. A missing archive or an exception is logged and returns false.
		/// </summary>
		public bool UnzipFile(string source, string extractToPath, string zipPass)
		{
		  bool ret = false;
		  try
		  {
			FileInfo fi = new FileInfo(source);
			if (fi.Exists)
			{
			  string noUnzipFilter = "";
			  ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			  fastZip.CreateEmptyDirectories = true;
			  fastZip.RestoreDateTimeOnExtract = true;
			  fastZip.RestoreAttributesOnExtract = true;
			  if(!string.IsNullOrEmpty(zipPass)) fastZip.Password = zipPass;			  			  
			  fastZip.ExtractZip(source, extractToPath, noUnzipFilter);
			  WaitLoop(100);
			  if(TalroLor.MyIO.DoesFileExist(extractToPath + @"\*")) ret = true;
			  else
			  {				
				logger.Debug("ERROR!  Could not unzip file?");
			  }
			}
			else logger.Debug("UnzipFile not found:" + source);
		  }
		  catch (Exception ex)
		  {
			logger.Debug("UnzipFile: " + source + ":" + extractToPath + ":" + ex.Message, ex);
		  }
		  return ret;
		}
		/// <summary>
		/// Shows a waiting message while TalroLor.MyProcesses blocks until the process with this
		/// window title ends, then clears the status line.
		/// </summary>
		private void WaitForProcessEnd(string windowTitle)
		{
		  myform.StatusMsg("Waiting for " + windowTitle);		  
		  TalroLor.MyProcesses.WaitForProcessEnd(windowTitle);
		  myform.StatusMsg("");
		}
		private bool IsProcessRunning(string windowTitle)
		{
		  return TalroLor.MyProcesses.IsProcessRunning(windowTitle);
		}
		/// <summary>
		/// Appends "/" when the path is longer than one character and ends in neither slash, so
		/// "C:\\App" becomes "C:\\App/". A one-character path such as "C" is returned unchanged,
		/// and a null path throws.
		/// </summary>
		public static string AddSlash(string path)
		{
		  int len = path.Length;
		  if (len > 1)
		  {
			char endC = path[len - 1];
			if (endC != '\\' && endC != '/') path += "/";
		  }
		  return path;
		}
		/// <summary>
		/// The result also ends in a separator: "root" and "Desktop\\" give "root/Desktop\\".
		/// </summary>
		public static string ConcatPaths(string path1, string path2)
		{
		  return AddSlash(path1) + AddSlash(path2);
		}
		public static string ConcatPathToFilename(string path, string filename)
		{
		  return AddSlash(path) + filename;
		}

		/// <summary>
		/// Cancel is ignored while a download or setup step is running; otherwise the application
		/// exits.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		  if (DownLoading()) return;
		  if (inSetup) return;
		  Application.Exit();
		}

		/// <summary>
		/// A right-click on a non-empty log list asks before clearing it.
		/// </summary>
		private void listBox1_MouseUp(object sender, MouseEventArgs e)
		{
		  if (e.Button == MouseButtons.Right)
		  {
			if (listBox1.Items.Count > 0)
			  if (MessageBox.Show("Clear?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
				listBox1.Items.Clear();
		  }
		}

		/// <summary>
		/// Returns defVal when the stored value is blank or only whitespace; otherwise the
		/// untrimmed value is returned.
		/// </summary>
		private string GetValueFromIni(string section, string key, string defVal)
		{
		  string val = iniFile.IniReadValue(section, key);
		  if (val.Trim().Length < 1) val = defVal;
		  return val;
		}
	}
}
