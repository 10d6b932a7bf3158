/*
 * Reads and writes one INI file, whose path is set at construction, by section and key through the
 * Win32 profile-string functions. Reads fill a 255-character buffer, so a value holds at most 254
 * characters. An absent key or file reads as an empty string.
 */
using System.Text;
using System.Runtime.InteropServices;
using TalroLor;

namespace IxraNor
{
	public class IniFile
	{
		public string path;
			
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section,string key,string val,string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section,string key,string def, StringBuilder retVal,
				int size, string filePath);
	
		public IniFile(string INIPath)
		{
            path = INIPath;
		}

		public void IniWriteValue(string Section,string Key,string Value)
		{
			WritePrivateProfileString(Section,Key,Value,this.path);
		}

		public string IniReadValue(string Section,string Key)
		{
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(Section,Key,"", temp, 255, this.path);
            return temp.ToString();
					
		}
	}
}
