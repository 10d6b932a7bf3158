/*
 * Finds the application and data root folders and builds local, share and administrative-share
 * paths from them. Each root starts from a built-in default. On first access, the default may be
 * replaced by the first line of a file on the root of C:, but only if that line names an existing
 * directory. The result is then cached behind a flag. ConnectorPath caches a file under the
 * application root in the same way.
 */
using System.IO;
using System.Windows.Forms;

namespace Hula
{
	public class ConnectorPath
	{
		/// <summary>
		/// The path is computed once, on first access, from the AppRootDir value at that moment.
		/// </summary>
		public static string ConnectorFileName
		{
			get
			{
				if (!CheckedFile)
				{
					CheckedFile = true;
					connectorFile = Paths.AppSubdir(@"Connector\connector.dat");
				}
				return connectorFile;
			}
		}

		protected static string connectorFile = "";
		protected static bool CheckedFile = false;
	}

	public class Paths
	{
		/// <summary>
		/// For key "HULAROOT" this reads C:\HULAROOT.ini. A missing file, an empty first line, a
		/// folder that does not exist or any IO error all return defaultStr.
		/// </summary>
		protected static string ReadKeyVal(string key, string defaultStr)
		{
			string val = defaultStr;
			string fname = "C:\\" + key + ".ini";
			TextReader reader = null;
			try
			{
				FileInfo info = new FileInfo(fname);
				if (info.Exists)
				{
					reader = new StreamReader(fname);
					string line = reader.ReadLine();
					if (line != null  &&  line.Length > 0)
					{
						DirectoryInfo dirinfo = new DirectoryInfo(line);
						if (dirinfo.Exists)
							val = line;
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (reader != null) reader.Close();
			}
			return val;
		}
		

		/// <summary>
		/// For example, "D:\a\b" gives "a\b", while "D:" or a relative path is returned unchanged.
		/// </summary>
		public static string StripDrive(string dir)
		{
			string ret = null;
			// strips off drive letter and colon, and first backslash (if present)
			if (dir.Length > 2  &&  dir[1] == ':'  &&  dir[2] == '\\')
			{
				ret = dir.Substring(3);
			}
			return (ret == null ? dir : ret);
		}

		public static string AppName
		{
			get
			{
				return "HulaPOS";
			}
		}

		public static string AppFolderShareName
		{
			get
			{
				return "hulapos$";
			}
		}

		public static string DataFolderShareName
		{
			get
			{
				return "huladata$";
			}
		}

		protected static string rootname = "C:\\HulaPOS";
		protected static bool CheckedAppFile = false;
		/// <summary>
		/// The first read fixes the value for the rest of the process, so later edits to the file
		/// have no effect.
		/// </summary>
		public static string AppRootDir
		{
			get
			{
				if (!CheckedAppFile)
				{
					rootname = ReadKeyVal("HULAROOT", rootname);
					CheckedAppFile = true;
				}
				return rootname;
			}
		}

		public static string AppSubdir(string sub)
		{
			return Path.Combine(AppRootDir, sub);
		}

		// easier to have this for working with admin shares
		public static string AppRootDirNoDrive
		{
			get
			{
				return AppRootDir.Substring(3);		// strips "C:\"
			}
		}

		/// <summary>
		/// For example, server "srv" gives two backslashes, "srv", a backslash and the share name.
		/// </summary>
		public static string AppRemoteShareName(string servername)
		{
			// uses UNC path name without drive letter
			return "\\\\" + servername + "\\" + AppFolderShareName;
		}

		// gets value like "\\localhost\c$\HulaPOS\data" names used by HULAPOS, which appear to be hardwired all over the place
		public static string AppRemoteAdminSubdir(string host, string subdir)
		{
			// With root C:\R, host "h" and subdir "data", this gives \\h\c$\R\data. The c$ share
			// is used whatever drive letter the root has.
			string s = "\\\\" + host + "\\c$\\" + StripDrive(Path.Combine(AppRootDir, subdir));
			return s;
		}

		// new structure for HULADATA
		protected static string dataname = "C:\\HulaData";
		protected static bool CheckedDataFile = false;
		/// <summary>
		/// Resolved like AppRootDir, but from the HULADATA file and its own flag.
		/// </summary>
		public static string DataRootDir
		{
			get
			{
				if (!CheckedDataFile)
				{
					dataname = ReadKeyVal("HULADATA", dataname);
					CheckedDataFile = true;
				}
				return dataname;
			}
		}

		public static string DataSubdir(string sub)
		{
			return Path.Combine(DataRootDir, sub);
		}

		// easier to have this for working with admin shares
		public static string DataRootDirNoDrive
		{
			get
			{
				return DataRootDir.Substring(3);		// strips "C:\"
			}
		}

		public static string DataRemoteShareName(string servername)
		{
			// uses UNC path name without drive letter so everything is files uniformly
			return "\\\\" + servername + "\\" + DataFolderShareName;
		}

		public static string DataRemoteAdminSubdir(string host, string subdir)
		{
			string s = "\\\\" + host + "\\c$\\" + StripDrive(Path.Combine(DataRootDir, subdir));
			return s;
		}

	}
}
