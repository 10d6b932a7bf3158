using System;
using ServTermInstall;
using TalroLor;
using Xunit;

// The SQL password test of the installer (psql "\l", as testPGSqlRootPass runs it through
// Form1.RunPGSqlCmd) against the PostgreSQL server that .ci/run starts (stubs/postgres.sh; its port in
// PGPORT), whose postgres role has the installer's default password.
public class PostgresTests
{
	private static string Psql(string password)
	{
		return (string)typeof(Form1).GetMethod("RunPGSqlCmd").Invoke(null, new object[] { "/usr/bin/psql", "postgres", password, "\\l", null });
	}

	[Fact]
	public void DefaultRootPasswordIsAcceptedAndAWrongOneRefused()
	{
		MyMessages.ErrMsgOutType = MyMessages.EM_LOG;
		Assert.Contains("databases", Psql("pgadmin00"));
		Assert.Equal("", Psql("wrong"));
		Assert.Contains("authentication failed", MyProcesses.RunCmdError);
	}
}
