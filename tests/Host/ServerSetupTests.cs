/*
 * Runs the server install's database steps against the tests' PostgreSQL server, and checks how
 * the manual-install box relates to the installer setting. The first two tests work inside a
 * StandIns folder and recreate the POS database with the postgres role's default password. The
 * third builds a ServerSetup by reflection instead of through getInstance.
 */
using System.IO;
using System.Windows.Forms;
using IxraNor;
using ServTermInstall;
using Xunit;

// The server install's database setup against the PostgreSQL server of the tests (stubs/postgres.sh,
// port in PGPORT; \pgsql\bin\psql.exe is the link /pgsql that test.sh makes), and the installer
// setting that the page's manual-install box stands for.
public class ServerSetupTests
{
	[Fact]
	public void SetupThatFellBackToTheDefaultRootPasswordKeepsUsingIt()
	{
		using (new StandIns())
		{
			// Stores a licence record so that its service tag, from which the database passwords
			// are derived, is present for DoSqlSetup.
			RegAccess.PutTermData("1", "id9", new BralaVel.SoftwareTag("id9,man=1,res=200,chk=1700000000,tag=HULA1234567890,hid=AB-CD").SpliceIniData());
			UninstallTests.Psql("drop database if exists posdb", "");
			UninstallTests.Psql("drop user if exists posdb", "");
			UninstallTests.Psql("create database posdb", "");
			UninstallTests.Psql("create table t2_num_seq (id int)", "posdb");
			Form1 form = new Form1();
			FreshDomain.SetField(form, "mysqlExePath", "/usr/bin/psql");
			// A stored root password the server does not accept; after DoSqlSetup the form is
			// expected to hold the default one it fell back to.
			FreshDomain.SetField(form, "mMySqlPassword", "stored");
			Assert.True(form.DoSqlSetup());
			Assert.Equal("pgadmin00", form.GetMySqlPass());
		}
	}

	[Fact]
	public void ScriptOutputGoesToTheTempFolderOfARootWithASpace()
	{
		using (var s = new StandIns())
		{
			// Root with a space and a trailing "/", as the install paths are joined by plain
			// concatenation.
			string root = Path.Combine(s.Dir, "Hula POS") + "/";
			Directory.CreateDirectory(root + "temp");
			FreshDomain.SetField(null, "appRootDir", root);
			File.WriteAllText(root + "q.sql", "select 42 as answer;");
			Form1.RunPGSqlCmdFile("/usr/bin/psql", "postgres", "pgadmin00", root + "q.sql", "postgres");
			Assert.Contains("42", File.ReadAllText(Path.Combine(root + "temp", "out.$")));
		}
	}

	[Fact]
	public void ManualInstallBoxSetAsTheLoadSetsItKeepsTheSetting()
	{
		// Passing true lets Activator use the non-public constructor, bypassing getInstance.
		ServerSetup setup = (ServerSetup)System.Activator.CreateInstance(typeof(ServerSetup), true);
		Form1 form = new Form1();
		FreshDomain.SetField(form, "instance", setup);
		setup.UseMsiExec = false;
		// Changing Checked from false to true raises the box's change handler; the assert checks
		// that the handler leaves UseMsiExec as it was.
		FreshDomain.Field<CheckBox>(form, "cbManualPkgInst").Checked = !setup.UseMsiExec;
		Assert.False(setup.UseMsiExec);
	}
}
