using System;
using System.IO;
using TalroLor;
using Xunit;

// The POS user made and removed by the installer's own UserInfo, through the WinNT users stand-in
// (stubs/System.DirectoryServices), which keeps its accounts in the working folder.
public class UsersTests : IDisposable
{
	private readonly StandIns s = new StandIns();

	public void Dispose()
	{
		s.Dispose();
	}

	[Fact]
	public void PosUserIsCreatedAndRemoved()
	{
		Assert.False(UserInfo.userExists("hulapos"));
		Assert.True(UserInfo.CreateUserAccount("HULAPOS", "secret", true));
		Assert.True(UserInfo.userExists("hulapos"));
		Assert.Contains("HULAPOS\tPassword=secret", File.ReadAllText(Path.Combine(s.Dir, "winnt-accounts.txt")));
		UserInfo.RemoveUser("HULAPOS");
		Assert.False(UserInfo.userExists("HULAPOS"));
	}

	[Fact]
	public void ExistingUserIsNotCreatedAgain()
	{
		Assert.True(UserInfo.CreateUserAccount("HULAPOS", "first", false));
		Assert.False(UserInfo.CreateUserAccount("hulapos", "second", false));
		Assert.Contains("Password=first", File.ReadAllText("winnt-accounts.txt"));
	}
}
