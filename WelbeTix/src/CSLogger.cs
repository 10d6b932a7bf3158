/*
 * Appends timestamped log lines to a per-day text file inside a log directory, creating that
 * directory when the logger is built. CLogger hands out one shared instance: the first call fixes
 * the directory, and later calls return that same instance whether or not they pass a path. Every
 * write rebuilds the file name from today's date, then opens the file, seeks to its end, writes,
 * and closes it, so no stream stays open between calls. logError and logDebug also echo the line
 * to the console, while logException and logRawMsg write only to the file.
 */
using System;
using System.IO;

namespace WelbeTix
{
	public class CSLogger
	{
		/// <summary>
		/// The shared instance, which stays null until the first CLogger call creates it.
		/// </summary>
		private static CSLogger Logger = null;
		private DirectoryInfo logDirectory=null;
		private string logPath=null;

		private CSLogger()
		{
			this.logDirectory = new DirectoryInfo("Log");
			if (!logDirectory.Exists)
			{
				logDirectory.Create();
			}
		}

		private CSLogger(string path)
		{
			this.logDirectory = new DirectoryInfo(path);
			if (!logDirectory.Exists)
			{
				logDirectory.Create();
			}
		}

		public void logRawMsg (string msg)
		{
			// The month and day are not zero-padded, so month 3 and day 5 give a name ending in
			// _3_5.txt. All four write methods use this same daily file.
			this.logPath= logDirectory.FullName+"\\ERROR_LOG_"+DateTime.Now.Year+"_"+DateTime.Now.Month+"_"+DateTime.Now.Day+".txt";
			FileStream fr=new FileStream(this.logPath,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			StreamWriter sw=new StreamWriter(fr);
			// OpenOrCreate leaves the position at 0, so this seek is what makes the write append
			// rather than overwrite the existing text.
			sw.BaseStream.Seek(0,SeekOrigin.End);
			sw.Write(msg );
			sw.Flush();
			sw.Close();
		}

		public void logError(string msg) 
		{
			string logMsg=null;
			this.logPath= logDirectory.FullName+"\\ERROR_LOG_"+DateTime.Now.Year+"_"+DateTime.Now.Month+"_"+DateTime.Now.Day+".txt";
			string curTime = " " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			FileStream fr=new FileStream(this.logPath,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			StreamWriter sw=new StreamWriter(fr);
			sw.BaseStream.Seek(0,SeekOrigin.End);
			// curTime already starts with a space, so the line reads "[  yyyy/MM/dd HH:mm:ss ]  :
			// msg".
			logMsg = "[ " + curTime + " ] ";
			logMsg += " : "+msg+"\r\n";
			Console.Write ( logMsg );
			sw.Write (logMsg );
			sw.Flush();
			sw.Close();
		}

		public void logDebug(string msg) 
		{
			string logMsg=null;
			this.logPath = logDirectory.FullName + "\\ERROR_LOG_"+DateTime.Now.Year+"_"+DateTime.Now.Month+"_"+DateTime.Now.Day+".txt";
			string curTime = " " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			FileStream fr = new FileStream(this.logPath,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			StreamWriter sw = new StreamWriter(fr);
			sw.BaseStream.Seek(0,SeekOrigin.End);
			logMsg = "[ " + curTime + " ] DEBUG ";
			logMsg += " : "+msg+"\r\n";
			Console.Write ( logMsg );
			sw.Write (logMsg );
			sw.Flush();
			sw.Close();
		}

		public void logException(string msg) 
		{
			string logMsg=null;
			this.logPath= logDirectory.FullName + "\\ERROR_LOG_"+DateTime.Now.Year+"_"+DateTime.Now.Month+"_"+DateTime.Now.Day+".txt";
			string curTime = " " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			FileStream fr=new FileStream(this.logPath,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			StreamWriter sw=new StreamWriter(fr);
			sw.BaseStream.Seek(0,SeekOrigin.End);
			// The message starts on the next line, after two tabs.
			logMsg = "[ " + curTime + " ] STACK TRACE : \r\n\t\t";
			logMsg  += " : "+msg+"\r\n";
			sw.Write (logMsg );
			sw.Flush();
			sw.Close();
		}
		
		public static CSLogger CLogger()
		{
			if (Logger == null)
				Logger = new CSLogger();
			return Logger;
		}

		/// <summary>
		/// The path is used only when no instance exists yet; otherwise the directory chosen by the
		/// first call stays in effect.
		/// </summary>
		public static CSLogger CLogger(string path)
		{
			if (Logger == null)
				Logger = new CSLogger(path);
			return Logger;
		}

		public DirectoryInfo logDir()
		{
			return this.logDirectory;
		}
	}
}
