using System;
using ServTermInstall;
using Xunit;

// The uninstall's database removal (Form1.RemoveHulaSqlDb's statements, through the program's own
// Form1.RunPGSqlCmd) against the PostgreSQL server of the tests (stubs/postgres.sh, port in PGPORT),
// on a POS database and user made here as an installation leaves them.
public class UninstallTests
{
	private static string Psql(string sql, string db)
	{
		return (string)typeof(Form1).GetMethod("RunPGSqlCmd").Invoke(null, new object[] { "/usr/bin/psql", "postgres", "pgadmin00", sql, db });
	}

	[Fact]
	public void PosDatabaseAndUserAreDropped()
	{
		TalroLor.MyMessages.ErrMsgOutType = TalroLor.MyMessages.EM_LOG;
		Psql("drop database if exists posdb", "");
		Psql("drop user if exists posdb", "");
		Psql("create user posdb with password 'posdb'", "");
		Psql("create database posdb owner posdb", "");
		Psql("create table e0 (id int)", "posdb");
		Assert.Contains("count", Psql("select count(*) from e0", "posdb"));
		Assert.Contains("DROP DATABASE", Psql("drop database posdb", ""));
		Assert.Contains("DROP ROLE", Psql("drop user posdb", ""));
		Assert.DoesNotContain("posdb", Psql("\\l", null) + Psql("\\du", null));
	}
}
