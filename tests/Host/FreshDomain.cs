using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GalsaLix;
using ServTermInstall;

// Runs the installer's code in an AppDomain of its own, where its static state (the ServerSetup
// singleton, Hula.Paths, Billing's hardware id) starts as in a new process.
public class FreshDomain : MarshalByRefObject
{
	public static T Run<T>(Func<FreshDomain, T> action)
	{
		AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
		try
		{
			return action((FreshDomain)domain.CreateInstanceAndUnwrap(typeof(FreshDomain).Assembly.FullName, typeof(FreshDomain).FullName));
		}
		finally
		{
			AppDomain.Unload(domain);
		}
	}

	public string HardwareId()
	{
		return new Billing().GetHID();
	}

	// Where the program looks for its templates (ServerSetup, from Setup.ini), the template folders
	// there (WebStuff.webDirs), every name on that page (Form1.GetWebDir), and the lines of the list the
	// Load downloads, after the check ValidateURLFile makes (a Content-Length).
	public string[][] TemplateList()
	{
		string schema = ServerSetup.getInstance().RepoRootSchema;
		var list = new List<string>();
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(schema + "/list.php");
		using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
		using (StreamReader reader = new StreamReader(response.GetResponseStream()))
		{
			if (response.ContentLength < 0)
				throw new InvalidDataException("no Content-Length");
			for (string line; (line = reader.ReadLine()) != null;)
				list.Add(line);
		}
		var getWebDir = (IList<string>)typeof(Form1).GetMethod("GetWebDir").Invoke(null, new object[] { schema });
		return new[] { new[] { schema }, new List<string>(WebStuff.webDirs(schema)).ToArray(), new List<string>(getWebDir).ToArray(), list.ToArray() };
	}
}
