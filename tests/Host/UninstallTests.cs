using System.IO;
using System.Windows.Forms;
using ServTermInstall;
using TalroLor;
using Xunit;

// The uninstall through the installer's own steps: the terminal number that DoAPIUninstall hands back
// to DoUninstall, and RemoveHulaSqlDb against the PostgreSQL server of the tests (stubs/postgres.sh,
// port in PGPORT; the code's \pgsql\bin\psql.exe is the link /pgsql that test.sh makes), on a POS
// database and user made here as an installation leaves them.
public class UninstallTests
{
	internal static string Psql(string sql, string db)
	{
		return Form1.RunPGSqlCmd("/usr/bin/psql", "postgres", "pgadmin00", sql, db);
	}

	private static int DoAPIUninstall(string termNoBox)
	{
		Form1 form = new Form1();
		FreshDomain.Field<TextBox>(form, "tbUninTermNo").Text = termNoBox;
		object[] args = { 0 };
		FreshDomain.Call(form, "DoAPIUninstall", args);
		return (int)args[0];
	}

	[Fact]
	public void TerminalNumberComesFromTheInstallDataElseFromThePage()
	{
		using (var s = new StandIns())
		{
			// the application root as the Load sets it
			string appRootDir = Path.Combine(s.Dir, "HulaPOS") + "/";
			FreshDomain.SetField(null, "appRootDir", appRootDir);
			Assert.Equal(3, DoAPIUninstall("3"));

			Directory.CreateDirectory(appRootDir + "install");
			xHexdIni ini = new xHexdIni();
			ini.IniWriteValue("ACONN", "TERM", "1");
			Assert.True(ini.WriteIni(appRootDir + "install/install.dat", true));
			Assert.Equal(1, DoAPIUninstall("3"));
		}
	}

	[Fact]
	public void PosDatabaseAndUserAreDropped()
	{
		MyMessages.ErrMsgOutType = MyMessages.EM_LOG;
		Psql("drop database if exists posdb", "");
		Psql("drop user if exists posdb", "");
		Psql("create user posdb with password 'posdb'", "");
		Psql("create database posdb owner posdb", "");
		Psql("create table e0 (id int)", "posdb");
		FreshDomain.Call(new Form1(), "RemoveHulaSqlDb");
		Assert.DoesNotContain("posdb", Psql("\\l", null) + Psql("\\du", null));
	}
}
