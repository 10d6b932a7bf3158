/*
 * Appends timestamped, level-tagged lines to a text file named after loggerName inside a log
 * directory, also echoing each line to the console while appendToScreen is true. Every constructor
 * creates the directory if absent and fixes the file path. Each logging method first calls
 * rollFileOver, which renames a file created on an earlier day to a dated backup so that the next
 * write starts a fresh file. Every write opens, seeks, writes and closes the file, so no handle
 * stays open between calls.
 */
using System;
using System.IO;

namespace DCMonitor
{
    public class CLogger
	{
	    private string	loggerName 		= null;
        private DirectoryInfo logDir			= null;
        private FileInfo logFile			= null;
        private string  callingTypeName		= null;
	    private string	logPath			= null;
	    private bool    appendToScreen  = true;

        public CLogger()
		{
		    this.loggerName		= "ERROR_LOG";
            // The relative "Log" is resolved against the current working directory, and "Main"
            // becomes the tag written in each line.
            this.logDir				= new DirectoryInfo("Log");
	        this.logPath		= this.logDir.FullName;
	        if( !this.logDir.Exists )
	        {
	            this.logDir.Create();
	        }
			this.callingTypeName	= "Main";
            // Parts are joined with a backslash, giving a path such as <full dir>\ERROR_LOG.txt.
            this.logFile			= new FileInfo( logDir.FullName + "\\"+ loggerName+".txt" );
		}
		
	    public CLogger( Type classType )
		{
		    this.loggerName		= "ERROR_LOG";
            this.logDir				= new DirectoryInfo("Log");
	        this.logPath		= this.logDir.FullName;
	        if( !this.logDir.Exists )
	        {
	            this.logDir.Create();
	        }
			this.callingTypeName	= classType.FullName;
            this.logFile			= new FileInfo( logDir.FullName + "\\"+ loggerName+".txt" );
		}

	    public CLogger( Type classType, string logPath )
		{
			this.loggerName		= "ERROR_LOG";
			// Unlike the first two constructors, logPath keeps the caller's string rather than the
			// resolved full path.
			this.logPath		= logPath;
            this.logDir			= new DirectoryInfo( logPath );

	        if( !this.logDir.Exists )
	        {
	            this.logDir.Create();
	        }
			this.callingTypeName	= classType.FullName;
            this.logFile			= new FileInfo( logDir.FullName + "\\" + loggerName + ".txt");
		}

	    public CLogger( Type classType, string logPath, string loggerName )
		{
			this.loggerName		= loggerName;
			this.logPath		= logPath;
            this.logDir			= new DirectoryInfo( logPath );
	        if( !this.logDir.Exists )
	        {
	            this.logDir.Create();
	        }
			this.callingTypeName	= classType.FullName;
            this.logFile			= new FileInfo(logDir.FullName + "\\" + loggerName + ".txt");
		}

		public void error( string msg )
		{
		    this.rollFileOver();
		    
			string log			= "";
            FileStream fos      = null;
            StreamWriter writer = null;
            string date			= System.DateTime.Now.ToString( "dd MMM yyyy HH:mm:ss" );
            
			// Each line has the form "[date] ERROR: [type] -- msg" and ends in CRLF.
			// Console.WriteLine then adds another line break on screen.
			log					= "[" + date + "] ERROR: [" + this.callingTypeName + "] -- " + msg + "\r\n";
            fos					= new FileStream(this.logFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writer				= new StreamWriter( fos );
            // OpenOrCreate starts at position 0, so this seek is what makes each call append;
            // without it, text would overwrite the start of the file.
            writer.BaseStream.Seek(0, SeekOrigin.End);
            
            if (this.appendToScreen) Console.WriteLine(log);
			writer.Write( log );
			writer.Flush();
			writer.Close();
		}
		
		public void error( string msg, Exception e )
		{
		    this.rollFileOver();
		    
			string log			= "";
            FileStream fos      = null;
            StreamWriter writer = null;
            string date			= System.DateTime.Now.ToString( "dd MMM yyyy HH:mm:ss" );

			// Exception.ToString adds the type, message and stack trace after the message line.
			log					= "[" + date + "] ERROR: [" + this.callingTypeName + "] -- " 
											+ msg + "\r\n" + e.ToString() + "\r\n";
			fos					= new FileStream(this.logFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writer				= new StreamWriter( fos );
            writer.BaseStream.Seek(0, SeekOrigin.End);
            if (this.appendToScreen) Console.WriteLine(log);
			writer.Write( log );
			writer.Flush();
			writer.Close();
		}
		
		public void debug( string msg )
		{
		    this.rollFileOver();
		    
			string log			= "";
            FileStream fos      = null;
            StreamWriter writer = null;
            string date			= System.DateTime.Now.ToString( "dd MMM yyyy HH:mm:ss" );

			// The format matches error(msg) except for the DEBUG tag, and the same holds for info
			// and warn below.
			log					= "[" + date + "] DEBUG: [" + this.callingTypeName + "] -- " + msg + "\r\n";
								fos					= new FileStream(this.logFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writer				= new StreamWriter( fos );
            writer.BaseStream.Seek(0, SeekOrigin.End);
            if (this.appendToScreen) Console.WriteLine(log);
			writer.Write( log );
			writer.Flush();
			writer.Close();
		}
		
		public void info( string msg )
		{
		    this.rollFileOver();
		    
			string log			= "";
            FileStream fos      = null;
            StreamWriter writer = null;
            string date			= System.DateTime.Now.ToString( "dd MMM yyyy HH:mm:ss" );

			log					= "[" + date + "] INFO: [" + this.callingTypeName + "] -- " + msg + "\r\n";
			fos					= new FileStream(this.logFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writer				= new StreamWriter( fos );
            writer.BaseStream.Seek(0, SeekOrigin.End);
            if (this.appendToScreen) Console.WriteLine(log);
			writer.Write( log );
			writer.Flush();
			writer.Close();
		}
		
		public void warn( string msg )
		{
		    this.rollFileOver();
		    
			string log			= "";
            FileStream fos      = null;
            StreamWriter writer = null;
            string date			= System.DateTime.Now.ToString( "dd MMM yyyy HH:mm:ss" );

			log					= "[" + date + "] WARN: [" + this.callingTypeName + "] -- " + msg + "\r\n";
			fos					= new FileStream(this.logFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            writer				= new StreamWriter( fos );
            writer.BaseStream.Seek(0, SeekOrigin.End);
            if (this.appendToScreen) Console.WriteLine(log);
			writer.Write( log );
			writer.Flush();
			writer.Close();
		}
		
		/// <summary>
		/// Only the calendar dates of the creation time and of now are compared, so a file created
		/// earlier today is kept.
		/// </summary>
		private void rollFileOver()
		{
		    this.logFile.Refresh();
		    if( this.logFile.Exists )
		    {
		        DateTime curCreateDate  = this.logFile.CreationTime;
		        DateTime toDayDate		= DateTime.Now;
		        if( curCreateDate.Date.CompareTo( toDayDate.Date ) < 0 )
		        {
		            //delete the primary log
		            //create a new primary log
		            //redirect all calls now to new log file.
		            
		            string[]	name		= this.logFile.Name.Split( '.');
		            // The backup name is the text before the first dot plus the creation date, so
		            // ERROR_LOG.txt becomes ERROR_LOG_yyyy_MM_dd.txt.
		            string		bakName		= name[0] + "_" + curCreateDate.ToString( "yyyy_MM_dd" ) + ".txt";
		            FileInfo	bakFile		= new FileInfo( this.logDir.FullName + "\\" + bakName );
		            if( !bakFile.Exists )
		            {
    		            this.logFile.MoveTo(this.logDir.FullName + "\\" + bakName);
		            }
		            else
		            {
		                // FileInfo.MoveTo fails when the target exists, so an existing backup for
		                // that date is deleted and replaced.
		                bakFile.Delete();
		                this.logFile.MoveTo(this.logDir.FullName + "\\" + bakName);
		            }
		            
		            // MoveTo repoints logFile at the backup, so a new FileInfo is needed for the
		            // primary name. The next write creates that file.
		            this.logFile = new FileInfo( logDir.FullName + "\\" + loggerName + ".txt" );
		        }
		    }
		}

	    /// <summary>
	    /// These setters only replace fields. Changing LoggerName or LogDir does not change logFile
	    /// until rollFileOver rebuilds it after a rollover.
	    /// </summary>
	    public string LoggerName
	    {
	        get { return loggerName; }
	        set { loggerName = value; }
	    }
	    public DirectoryInfo LogDir
	    {
	        get { return logDir; }
	        set { logDir = value; }
	    }
	    public FileInfo LogFile
	    {
	        get { return logFile; }
	        set { logFile = value; }
	    }
	    public string CallingTypeName
	    {
	        get { return callingTypeName; }
	        set { callingTypeName = value; }
	    }
	    public string LogPath
	    {
	        get { return logPath; }
	        set { logPath = value; }
	    }
	    public bool AppendToScreen
	    {
	        get { return appendToScreen; }
	        set { appendToScreen = value; }
	    }
	}
}
