/*
 * Wraps one registry subkey under either HKEY_CURRENT_USER or HKEY_USERS, chosen at construction.
 * Each method opens the subkey again from the base key, so no handle is kept between calls. Most
 * methods catch and log exceptions and return false, zero or null instead of throwing. Read and
 * Write upper-case the value name first.
 */
using System;
using Microsoft.Win32;
using log4net;
using System.Reflection;

namespace IxraNor
{
	public class RegKey
	{	
		static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		RegistryKey baseRegistryKey;
		string subKey;
		
		public RegKey(string _subKey)
		{
			subKey = _subKey;
			baseRegistryKey = Registry.CurrentUser;
		}
		/// <summary>
		/// When allUser is true the subkey is under HKEY_USERS. Otherwise it is under the current
		/// user.
		/// </summary>
		public RegKey(string _subKey, bool allUser)
		{
			subKey = _subKey;
			if (allUser)
				baseRegistryKey = Registry.Users;
			else
				baseRegistryKey = Registry.CurrentUser;
		}
		/// <summary>
		/// Returns null when the subkey or the value is missing. A non-string value makes the cast
		/// throw, which is caught, logged and also gives null.
		/// </summary>
		public string Read(string KeyName)	// read registry key string value
		{
			RegistryKey rk = baseRegistryKey ;
			RegistryKey sk1 = rk.OpenSubKey(subKey);
			if (sk1 == null)
			{
				return null;
			}
			else
			{
				try
				{
					return (string)sk1.GetValue(KeyName.ToUpper());
				}
				catch (Exception e)
				{
					logger.Error("Reading registry "+ KeyName.ToUpper(), e);
					return null;
				}
				finally
				{
					sk1.Close();
				}
			}
		}
	
		
		/// <summary>
		/// CreateSubKey makes any missing part of the subkey path, and the registry type follows
		/// the runtime type of Value.
		/// </summary>
		public bool Write(string KeyName,object Value)	// save a string registry key value
		{
			try
			{
				RegistryKey rk = baseRegistryKey ;
				RegistryKey sk1 = rk.CreateSubKey(subKey);

				sk1.SetValue(KeyName.ToUpper(),Value);
				sk1.Close();
				return true;
			}
			catch (Exception e)
			{
				logger.Error("Cannot write registry key ",e );
				return false;
			}
		}


		public bool CheckKey(string KeyName)	// see if value exists
		{
			bool exists = false;
			try
			{
				RegistryKey rk = baseRegistryKey ;
				RegistryKey sk1 = rk.OpenSubKey(subKey);
				if (sk1 != null)
				{
					if (sk1.GetValue(KeyName) != null) exists = true;
					sk1.Close();
				}
			}
			catch (Exception e)
			{
				logger.Error("Cannot ChecKey", e);
			}
			return exists;
		}

		/// <summary>
		/// A value that was already absent still counts as success, so false means only that an
		/// exception occurred.
		/// </summary>
		public bool DeleteKey(string KeyName)	// delete by value name
		{
			bool ret = false;
			try
			{
				RegistryKey rk = baseRegistryKey;
				RegistryKey sk1 = rk.OpenSubKey(subKey, true);
				if (sk1 == null)
					ret = true;		// dummy because key is not present
				else
				{
					if (sk1.GetValue(KeyName) != null)
						sk1.DeleteValue(KeyName);
					sk1.Close();
					ret = true;
				}
			}
			catch (Exception e)
			{
				logger.Error("Cannot delete registry key", e);
				return false;
			}
			return ret;
		}

		/// <summary>
		/// A missing subkey is treated as already deleted and returns true.
		/// </summary>
		public bool DeleteSubKeyTree() // delete subkey tree
		{
			try
			{
				RegistryKey rk = baseRegistryKey ;
				RegistryKey sk1 = rk.OpenSubKey(subKey);
				if (sk1 != null) // DeleteSubKeyTree requires the key to exist
				{
					sk1.Close();
					rk.DeleteSubKeyTree(subKey);
				}

				return true;
			}
			catch(Exception e)
			{
				logger.Error("Cannot delete registry subkey", e);
				return false;
			}
			}	

		/// <summary>
		/// Returns the value names in the subkey, not its child key names, or null when the subkey
		/// does not exist.
		/// </summary>
		public string[] SubKeysOf()
		{
			RegistryKey rk = baseRegistryKey;
			RegistryKey sk1 = rk.OpenSubKey(subKey);
            string[] values = null;
			if (sk1 != null)
			{
				values = sk1.GetValueNames();
				sk1.Close();
			}
            return values;
		}

		/// <summary>
		/// Counts direct child keys only, and gives 0 when the subkey is missing or cannot be read.
		/// </summary>
		public int SubKeyCount()
		{
			try
			{
				RegistryKey rk = baseRegistryKey;
				RegistryKey sk1 = rk.OpenSubKey(subKey);
				if (sk1 != null)
					using (sk1) return sk1.SubKeyCount;
				else
					return 0;
			}
			catch (Exception e)
			{
				logger.Error("Cannot get registry subkey count", e);
				return 0;
			}
		}

		public int ValueCount()
		{
			try
			{
				RegistryKey rk = baseRegistryKey;
				RegistryKey sk1 = rk.OpenSubKey(subKey);
				if (sk1 != null)
					using (sk1) return sk1.ValueCount;
				else
					return 0;
			}
			catch (Exception e)
			{
				logger.Error("Cannot get registry key value count", e);
				return 0;
			}
		}
	}
}
