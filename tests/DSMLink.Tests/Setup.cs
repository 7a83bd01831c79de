using System;
using System.IO;
using drarono.data;
using drarono.standin;
using Environment = drarono.data.Environment;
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

	/// <summary>An ECU stand-in on a loopback port, which the program's port setting points at.</summary>
	public class StandIn : IDisposable
	{
		public ECUStandIn Ecu = new ECUStandIn(false, true);

		public StandIn()
		{
			Setup.Settings();
			Ecu.start(0);
			Environment.set_PortID(Ecu.getPort().ToString());
			Dataset.getInstance();
		}

		public void Dispose()
		{
			Environment.getECU().setOnline(false);
			Ecu.stop();
		}
	}
}
