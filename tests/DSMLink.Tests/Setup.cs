using System.IO;
using drarono.data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSMLink.Tests
{
	/// <summary>The program's settings, as Form1 loads them at start, and a scratch folder.</summary>
	static class Setup
	{
		public static void Settings()
		{
			Environment.loadProps();
			CalcProps.loadUserProps();
		}

		public static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "dsmlink-tests");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}
	}
}
