#region USINGS
using System;
using System.Management;
using System.DirectoryServices;
using System.Security.Principal;
#endregion

namespace TalroLor
{
    /****************************** CLASS USERINFO *****************************/
    //   Methods:       - GetLogonName()          (get current login user name) (we may not be able to control this anymore in VS.NET 2010)
    //                  - GetUserGroups()         (get User Groups)
    //                  - userExists(name)        (see if user exists)
    //                  - RemoveUser(userDn)      (remove a POS user)
    //                  - CreateUserAccount       (create a user - 
    //                  - XP does automatic hide.   Win7 login screen -thought to be mathematically impossible.  Have 4 options.)
    //                  - HideXPUserFromLogin(string userName)
    //                  - IsAnAdministrator()     (returns true if this process is run by an administrator)

    public static class UserInfo
    {
        /// <summary>
        /// updated for VS.NET 2010,  System.Security must be imported in reference.
        /// The LOGIN NAME for this process (and Tomcat) is returned.  This may be able to be
        /// changed on some machines - not sure if it is possible.
        /// </summary>
        /// <returns>login name</returns>
        public static string GetLogonName()
        {
            string logonName = WindowsIdentity.GetCurrent().Name;
            return logonName;
        }

        /// <summary>
        /// Get a list of groups that the LOGIN user (current process) belongs to.  (See GetLogonName())
        /// </summary>
        /// <returns>group names.</returns>
        public static IdentityReferenceCollection GetUserGroups()
        {
            // The collection holds SIDs, not readable group names; translate them with
            // Translate(typeof(NTAccount)) to get names.
            IdentityReferenceCollection loginGroups = WindowsIdentity.GetCurrent().Groups;
            return loginGroups;
        }

        /// <summary>
        /// EM3 line 4946
        /// LM3 line 5062
        /// returns true if userName DOES exist
        /// can be used bo both XP & Win7
        /// </summary>
        /// <param name="name">UserName to check</param>
        /// <returns></returns>
        public static bool userExists(string name)
        {
            bool rc = false;
            try
            {            
                string machineName = Environment.MachineName;
                // The WinNT provider lists users, groups and services of the local machine
                // together as children, so a group or service with the same name also counts as an
                // existing user.
                DirectoryEntry WinNTDE1 = new DirectoryEntry("WinNT://" + machineName + ",computer");
                DirectoryEntries WinNTDE2 = WinNTDE1.Children;
                foreach (DirectoryEntry deChild in WinNTDE2)
                {
                    // The third argument makes the match ignore case, as Windows account names do.
                    if (string.Compare(deChild.Name, name, true) == 0)
                    {
                        rc = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in userExists:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// used for both XP & Win7
        /// EM3 line 4365
        /// LM3 line 3805
        /// remove a POS user
        /// </summary>
        /// <param name="userDn"></param>
        public static void RemoveUser(string userDn)
        {
            // A null group means the account itself is deleted from the machine, not only taken
            // out of a group.
            RemoveUserFromGroup(userDn, null);
        }

        /// <summary>
        /// Remove user from group
        /// </summary>
        /// <param name="userDn">name of user</param>
        /// <param name="groupDn">name of group</param>
        private static void RemoveUserFromGroup(string userDn, string groupDn)
        {
            try
            {
                string machineName = System.Environment.MachineName;
                DirectoryEntry WinNTDE1 = new DirectoryEntry("WinNT://" + machineName + ",computer");
                DirectoryEntries WinNTDE2 = WinNTDE1.Children;
                foreach (DirectoryEntry deChild in WinNTDE2)
                {
                    // Only a user account is removed, not a group or service of the same name.
                    if (deChild.Name.Equals(userDn, StringComparison.CurrentCultureIgnoreCase)
                        && deChild.SchemaClassName.Equals("User", StringComparison.OrdinalIgnoreCase))
                    {
                        // The loop stops right after Remove because the collection must not be
                        // walked further once it has changed.
                        WinNTDE2.Remove(deChild);
                        break;
                    }
                }
            }
            catch (DirectoryServicesCOMException ex1)
            {
                MyMessages.ErrMsg("Crash in RemoveUser:" + ex1.Message);
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in RemoveUser:" + ex.Message);
            }

        }

        /// <summary>
        /// Create a user account useful on either XP or Win7
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userPassword"></param>
        /// <param name="isAdmin"> true if to be admin, </parama>
        public static bool CreateUserAccount(string userName, string userPassword, bool isAdmin)
        {
            bool rc = false;
            try
            {
                string machineName = System.Environment.MachineName;
                DirectoryEntry WinNTDE1 = new DirectoryEntry("WinNT://" + machineName + ",computer");
                DirectoryEntries WinNTDE2 = WinNTDE1.Children;

                /* look to see if user already exists */
                bool userExists = false;
                // This repeats the scan from userExists so that an existing account is never
                // overwritten; its password and groups are left alone.
                foreach (DirectoryEntry deChild in WinNTDE2)
                {
                    if (string.Compare(deChild.Name, userName, true) == 0)
                    {
                        userExists = true;
                        break;
                    }
                }
                if (userExists)
                {
                    MyMessages.ErrMsg("User already exists");
                    MyMessages.LogMsg("User :" + userName + " already exists");
                    return rc;
                }


                // Add only stages the account; nothing exists on the machine until CommitChanges
                // succeeds.
                DirectoryEntry newUser = WinNTDE2.Add(userName, "user");
                newUser.Invoke("SetPassword", new object[] { userPassword });
                newUser.Invoke("Put", new object[] { "Description", "Hula POS User" });
                // 65536 is the ADS_UF_DONT_EXPIRE_PASSWD flag; Put replaces all user flags with
                // this single value.
                newUser.Invoke("Put", new object[] { "UserFlags", 65536 }); // Password never expires

                // The account must be committed before it is added to a group, since the group Add
                // needs an existing account path.
                newUser.CommitChanges();
                MyMessages.LogMsg("User :" + userName + " created");

                DirectoryEntry grp;
                if (isAdmin)
                {  /* give user an admin account */
                    // The group is looked up by its English name, so on a Windows where it is
                    // named differently Find throws and the user is left created but in no group,
                    // returning false.
                    grp = WinNTDE2.Find("Administrators", "group");
                    if (grp != null) 
                    {
                        grp.Invoke("Add", new object[] { newUser.Path.ToString() });
                        MyMessages.LogMsg("User :" + userName + " added to group");
                        rc = true;
                    }
                    else
                        MyMessages.ErrMsg("Cannot add new user to admin group");
                }
                else
                {  /* give user a normal user account */
                    grp = WinNTDE2.Find("Users", "group");
                    if (grp != null)
                    {
                        grp.Invoke("Add", new object[] { newUser.Path.ToString() });
                        MyMessages.LogMsg("User :" + userName + " added to group");
                        rc = true;
                    }
                    else
                        MyMessages.ErrMsg("Cannot add new user to admin group");
                }
            }
            catch (Exception ex)
            {
                MyMessages.ErrMsg("Crash in CreateUserAccount:" + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// EM3 IsWinUser() - line 34598
        /// LM3 CheckWinSecurityPermissionLevel() -  line 3649
        /// Tests to see if the login user is an administrator
        /// </summary>
        /// <returns></returns>
        public static bool IsAnAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // With UAC on, an admin running without elevation gets false here because the token
            // has the Administrators SID filtered out.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// needed if login user is not also an administrator0
        /// default windows login screens show all users in the administrators group.  Win7
        /// has no lock down functions to disable input of login name (except ctrl-alt-del.)
        /// 
        /// mathematically impossible to lock down on XP, 4 ways to mod registry on Win7.
        /// </summary>
        /// <returns></returns>
        public static bool HideXPUserFromLogin()
        {
            bool rc = false;

            return rc;
        }

        /// <summary>
        /// needed if login user is not also an administrator0
        /// default windows login screens show all users in the administrators group.  Win7
        /// has no lock down functions to disable input of login name (except ctrl-alt-del.)
        /// 
        /// 4 different methods
        /// </summary>
        /// <returns></returns>
        public static bool HideWin7UserFromLogin()
        {
            bool rc = false;

            return rc;
        }
    }

}
