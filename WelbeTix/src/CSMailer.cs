using System.Web;
using System.Web.Mail;

namespace WelbeTix
{
	/// <summary>
	/// This class contains generic email functionality
	/// and is intended to be used from within different areas of the 
	/// application. 
	/// </summary>
	public class CSMailer
	{
		public CSMailer()
		{
		}
	}
} 
