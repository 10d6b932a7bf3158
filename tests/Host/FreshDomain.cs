using System;
using System.Reflection;
using System.Windows.Forms;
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

	// A member of the installer's window, reached as its own handlers reach it.
	public static object Call(Form1 form, string method, params object[] args)
	{
		return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(form, args);
	}

	public static T Field<T>(Form1 form, string name)
	{
		return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
	}

	// A field as the Load sets it; form is null for a static one.
	public static void SetField(Form1 form, string name, object value)
	{
		typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).SetValue(form, value);
	}

	public string HardwareId()
	{
		return new Billing().GetHID();
	}

	// The Load's template names (Form1.GetTemplateNames), as the page's list shows them.
	public string[] TemplateNames()
	{
		Form1 form = new Form1();
		Call(form, "GetTemplateNames");
		ComboBox list = Field<ComboBox>(form, "cmbRestType");
		string[] names = new string[list.Items.Count];
		list.Items.CopyTo(names, 0);
		return names;
	}

	// The terminal install's start with "I have a server" checked: T1's name and the POS password
	// as the page holds them, AutoConnectToT1's code and the licence data it read from T1.
	public string[] ConnectToT1(string t1Name, string password)
	{
		TalroLor.MyMessages.ErrMsgOutType = TalroLor.MyMessages.EM_LOG;
		Form1 form = new Form1();
		Field<CheckBox>(form, "cbHaveServer").Checked = true;
		Field<TextBox>(form, "tbT1Name3").Text = t1Name;
		Field<TextBox>(form, "tbHulaPosPass3").Text = password;
		int rc = (int)Call(form, "AutoConnectToT1", password);
		return new[] { rc.ToString(), Field<string>(form, "mAltaId"), Field<string>(form, "mAltaKey"), Field<string>(form, "mLocnStr"), Field<string>(form, "mLocnName") };
	}
}
