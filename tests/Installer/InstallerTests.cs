/*
 * Exercises the installer's stores and helpers directly: registry licence records and keys, the
 * hex-encrypted install.dat, plain ini files, amount-string conversions, hidden command output,
 * passworded zips and ServerSetup's Setup.ini parse. Each test gets a fresh StandIns folder as its
 * working directory, and the relative application root is created inside it. Dispose deletes that
 * folder. The three tests that touch the 45jb registry store either save the key and restore it,
 * or use a unique name and delete it, in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BralaVel;
using ICSharpCode.SharpZipLib.Zip;
using IxraNor;
using ServTermInstall;
using TalroLor;
using Xunit;

// The installer's stores and files, through the code that the install jobs call. Each test runs in
// its own working folder, where the application root "C:\HulaPOS" is a relative folder name.
// The licence records go to Mono's registry, which test.sh keeps in a folder of its own.
public class InstallerTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so the working folder is already current
	/// when the relative AppRootDir is created.
	/// </summary>
	private readonly StandIns s = new StandIns();
	private readonly string dir;

	public InstallerTests()
	{
		dir = s.Dir;
		Directory.CreateDirectory(Hula.Paths.AppRootDir);
	}

	public void Dispose()
	{
		s.Dispose();
	}

	private string P(string name)
	{
		return Path.Combine(dir, name);
	}

	[Fact]
	public void LicenceRecordIsSplicedBackStoredEncryptedAndItsServiceTagMakesTheDbPasswords()
	{
		const string rec = "id9,man=1,res=200,chk=1700000000,tag=HULA1234567890,hid=AB-CD";
		RegKey store = new RegKey("45jb");
		// Null means the key did not exist, so finally deletes it rather than writing a value
		// back.
		string saved = store.Read("1#:HU_SERV");
		try
		{
			RegAccess.PutTermData("1", "id9", new SoftwareTag(rec).SpliceIniData());
			Assert.DoesNotContain("HULA", store.Read("1#:HU_SERV"));
			Assert.Equal(rec, RegAccess.GetTermData("1", "id9"));
			// Both expected passwords carry "4567890", the tail of the record's tag, so they
			// depend on the record stored above.
			Assert.Equal("LqS4567890Ym", GaltenixRegKey.GenerateSqlPass());
			Assert.Equal("VeeD4567890s0p", GaltenixRegKey.GeneratePosDbPass());
		}
		finally
		{
			if (saved == null) GaltenixRegKey.DelKey("1#:HU_SERV");
			else store.Write("1#:HU_SERV", saved);
		}
	}

	[Fact]
	public void RegistryKeyReadsBackOnlyWhatWriteKeyStored()
	{
		string name = "T" + Guid.NewGuid().ToString("N").ToUpper();
		try
		{
			string val;
			// ReadKey's codes: 1 for a missing key, 0 with the value for one WriteKey stored, and
			// -1 with an empty value for one written raw.
			Assert.Equal(1, GaltenixRegKey.ReadKey(name, out val));
			GaltenixRegKey.WriteKey(name, "a,b=c");
			Assert.Equal(0, GaltenixRegKey.ReadKey(name, out val));
			Assert.Equal("a,b=c", val);
			GaltenixRegKey.WriteKeyRaw(name, "a,b=c");
			Assert.Equal(-1, GaltenixRegKey.ReadKey(name, out val));
			Assert.Equal("", val);
		}
		finally
		{
			GaltenixRegKey.DelKey(name);
		}
	}

	[Fact]
	public void InstallDataIsWrittenEncryptedAndReadBackOnlyWithItsOwnKey()
	{
		xHexdIni ini = new xHexdIni();
		ini.IniWriteValue("ACONN", "ALTAID", "alta 7");
		ini.IniWriteBool("SETUP", "RESULT", true);
		Assert.True(ini.WriteIni(P("install.dat"), true));
		// The whole file is hex digits, so no plain text of the values shows.
		Assert.Matches("^[0-9A-F]+$", File.ReadAllText(P("install.dat")));

		xHexdIni back = new xHexdIni();
		Assert.True(back.ReadIni(P("install.dat"), true));
		// Lowercase section and key names still find the entry, so lookups ignore case.
		Assert.Equal("alta 7", back.IniReadValue("aconn", "altaid"));
		Assert.True(back.IniReadBool("SETUP", "RESULT"));

		// Reading with another key still returns true, but isLoaded reports false.
		Assert.True(back.ReadIni(P("install.dat"), true, 1));
		Assert.False(back.isLoaded());
	}

	[Fact]
	public void ExportedRegistryKeysWithAnEmptyValueReadBack()
	{
		string name = "T" + Guid.NewGuid().ToString("N").ToUpper();
		try
		{
			new RegKey("45jb").Write(name, "");
			Assert.True(GaltenixRegKey.WriteRegKeysToFile(P("Terminal.dat"), false));
			Assert.True(GaltenixRegKey.ReadRegKeysFromFile(P("Terminal.dat"), false, false));
		}
		finally
		{
			GaltenixRegKey.DelKey(name);
		}
	}

	[Fact]
	public void SettingsFileWithoutExtensionOrWithAccentedLettersIsWrittenBackWhole()
	{
		Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
		// Latin-1 bytes without a file extension; writing back must keep the é byte and CRLF line
		// ends, and append the new key quoted.
		File.WriteAllBytes(P("hwsetup"), latin1.GetBytes("[A]\r\nN=caf\u00e9\r\n"));
		xHexdIni ini = new xHexdIni();
		Assert.True(ini.ReadIni(P("hwsetup"), false));
		ini.IniWriteValue("A", "M", "1");
		Assert.True(ini.WriteIni(P("hwsetup"), false));
		Assert.Equal(latin1.GetBytes("[A]\r\nN=caf\u00e9\r\nM=\"1\"\r\n"), File.ReadAllBytes(P("hwsetup")));

		// The same data in encrypted form keeps the é across a write and a read.
		Assert.True(ini.WriteIni(P("install.dat"), true));
		xHexdIni back = new xHexdIni();
		Assert.True(back.ReadIni(P("install.dat"), true));
		Assert.Equal("caf\u00e9", back.IniReadValue("A", "N"));
	}

	[Fact]
	public void IniKeyIsSetInTheLastSectionAndOverAnEmptyValue()
	{
		// T1 has an empty value and TERMMAP is the last section, so T1 is filled in place and T2
		// is appended at the end of the file.
		File.WriteAllText(P("termmap.ini"), "[SETUP]\nTERMINAL=SERVER\n[TERMMAP]\nT1=\n");
		GenericIni ini = new GenericIni(P("termmap.ini"));
		Assert.Equal(0, ini.load());
		Assert.True(ini.SetSectionKeyValue("TERMMAP", null, "T1", "POS1"));
		Assert.True(ini.SetSectionKeyValue("TERMMAP", null, "T2", "POS2"));
		Assert.Equal(new[] { "[SETUP]", "TERMINAL=SERVER", "[TERMMAP]", "T1=POS1", "T2=POS2" }, ini.list);
	}

	[Fact]
	public void AmountConvertsToPenniesWhateverItsFractionDigits()
	{
		Assert.Equal("1250", GenericIni.DblStrToLStr("12.5"));
		// 12.345 × 100 = 1234.5, and the expected 1234 shows that the extra digit is dropped
		// rather than rounded up.
		Assert.Equal("1234", GenericIni.DblStrToLStr("12.345"));
		Assert.Equal("1200", GenericIni.DblStrToLStr("12"));
	}

	[Fact]
	public void AmountsAreFormattedWholeUnderADecimalCommaLocale()
	{
		CultureInfo old = Thread.CurrentThread.CurrentCulture;
		// Under de-DE, DblToStr uses the comma, while DblToLStr and LStrToDblStr stay
		// culture-independent ("1234", "12.34").
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal("12,34", GenericIni.DblToStr(12.34));
			Assert.Equal("1234", GenericIni.DblToLStr(12.34));
			Assert.Equal("12.34", GenericIni.LStrToDblStr("1234"));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = old;
		}
	}

	[Fact]
	public void HiddenCommandWritingMoreThanAPipeHoldsReturnsAllItsOutput()
	{
		// seq prints 588,895 bytes, far more than a 64 KiB Linux pipe buffer, so output must be
		// drained while the command runs or it would block.
		string output = MyProcesses.RunCmd("seq", "1 100000", true, 5000, true);
		Assert.Equal(0, MyProcesses.RunCmdExitCode);
		Assert.EndsWith("\n100000\n", output);
	}

	[Fact]
	public void PasswordedPackageIsUnzippedAndAWrongPasswordFails()
	{
		Directory.CreateDirectory(P("pkg/CCAServer"));
		File.WriteAllText(P("pkg/CCAServer/setup.exe"), "exe");
		// Zips the contents of pkg recursively with the password "pw", so the entries start at
		// CCAServer/.
		new FastZip { Password = "pw" }.CreateZip(P("hulaCca32.zip"), P("pkg"), true, "");

		// without status messages, as the uninstall calls it
		Assert.True(Form1.DoExtract(P("hulaCca32.zip"), P("unzipped"), "", "pw", true));
		Assert.Equal("exe", File.ReadAllText(P("unzipped/CCAServer/setup.exe")));
		Assert.False(Form1.DoExtract(P("hulaCca32.zip"), P("wrong"), "", "nope", true));
	}

	// ServerSetup is a singleton: this is the only test that creates it. It finds Setup.ini under
	// Install of the application root, as Path.Combine builds that name.
	[Fact]
	public void ServerSetupReadsSetupIniThroughTheWelbeTixParser()
	{
		// Built with the same Path.Combine call that ServerSetup makes, so the name matches on any
		// platform.
		File.WriteAllText(Path.Combine(Hula.Paths.AppRootDir, "Install\\Setup.ini"),
			"# test options\n{ URI = \"http://repo.example/base\"; OUTDIR = \"/tmp/out\"; ROOTDIR = \"/tmp/root\";\n"
			+ "  AUTO_NO_ON_EXIST = yes; POS_USER_NAME = posclerk; USE_MSIEXEC = no; DEBUG_START_PAGE = 3;\n"
			+ "  SHOW_PIX = 0; MSG_LEV = high; }\n");

		ServerSetup s = ServerSetup.getInstance();
		Assert.Equal("http://repo.example/base", s.RepoUri);
		// Each repository root is RepoUri plus a fixed suffix, e.g.
		// "/repos/hula/5.0/install/exes/".
		Assert.Equal("http://repo.example/base/repos/hula/5.0/install/exes/", s.RepoRootExe);
		Assert.Equal("http://repo.example/base/repos/hula/5.0/install/schema/", s.RepoRootSchema);
		Assert.Equal("http://repo.example/base/repos/hula/installers/pgsql/", s.RepoRootPostGres);
		Assert.Equal("http://repo.example/base/repos/hula/installers/tvhost/", s.RepoRootTVHost);
		// OutPath comes from ROOTDIR with a "/" appended; OUTDIR's value does not appear in it.
		Assert.Equal("/tmp/root/", s.OutPath);
		Assert.True(s.AutoNoOnExist);
		Assert.Equal("posclerk", s.PosUserName);
		Assert.False(s.UseMsiExec);
		Assert.Equal(3, s.DebugStartPage);
		Assert.False(s.showPix);
		// MSG_LEV = high is read as level 4, and SHOW_PIX = 0 as false.
		Assert.Equal(4, s.MsgLev);
		Assert.False(s.QuickTest);
		Assert.False(s.usingTestSetupFile);
	}
}
