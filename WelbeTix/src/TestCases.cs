using System.IO;

namespace WelbeTix
{
	/// <summary>
	/// Summary description for TestCases.
	/// </summary>
	public class TestCases
	{
		public TestCases()
		{
			// Only builds a FileInfo, which neither opens nor creates the file.
			FileInfo f=new FileInfo("TestHash.txt");
		}
	}
}
