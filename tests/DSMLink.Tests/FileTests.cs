/*
 * Round-trips the program's two file kinds through disk: a dataset .dat file holding its TOC,
 * comment, calc properties and blocks, and an .ecu file holding cached tables. Each test writes
 * with saveAs, clears or makes a fresh object, loads the file back and compares the result. The
 * dataset test works on the shared Dataset singleton and the static CalcProps, so it clears the
 * blocks and resets loaded properties before it starts. Both tests then feed in a 40-byte file of
 * zeros, expect the load to throw, and rewrite that file afterwards to show the failed call
 * released it.
 */
using System.Collections;
using System.IO;
using drarono.data;
using drarono.ecucomm;
using Xunit;

namespace DSMLink.Tests
{
	public class FileTests
	{
		/// <summary>An ECU whose cache holds tables, as after reading them from the car.</summary>
		class CachedECU : ECU
		{
			public CachedECU()
			{
				capabilities = FUEL_TABLE_V1_CAPABILITY_MASK | TPS_V1_CAPABILITY_MASK;
				ecuID = ECUMap.ECU_95_V2_ID;
				serialNum = 4321;
				// The values run from negative to 200, so the round trip covers signed values and
				// a value above a signed byte's range.
				cachedFuelTable = new int[] { -3, -2, -1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 200, 7 };
				cachedTPSTable = new int[] { -5, 10, 9 };
			}
		}

		[Fact]
		public void DatFileKeepsHeaderTocPropsAndBlocks()
		{
			Setup.Settings();
			Dataset ds = Dataset.getInstance();
			ds.getDatablocks().Clear();
			ds.forceNewTOC(new TOC(ECUMap.ECU_95_V1_ID, new string[] { "RawMPR", "LatestSpeed" }));
			ds.getDatablocks().Add(new Datablock(new float[] { 0, 1875, 20 }));
			ds.getDatablocks().Add(new Datablock(new float[] { 50000, 1250, 22 }));
			ds.setComment("test pull");
			CalcProps.resetLoadedData();
			// Passing false sets the loaded value, which outranks the personal one (see RuleTests)
			// and is what the .dat file carries.
			CalcProps.SetProperty(CalcProps.INJ_FLOWRATE_PROPNAME, "660", false);
			string file = Setup.TempFile("run.dat");
			ds.saveAs(file);

			ds.reset();
			// Changing the value to 450 before the load means the later check for 660 can only
			// pass if the value came back from the file.
			CalcProps.SetProperty(CalcProps.INJ_FLOWRATE_PROPNAME, "450", false);
			ds.load(file);

			Assert.Equal(new string[] { "RawMPR", "LatestSpeed" }, ds.getTOC().getVals());
			Assert.Equal("test pull", ds.getComment());
			Assert.Equal("660", CalcProps.getProperty(CalcProps.INJ_FLOWRATE_PROPNAME));
			ArrayList blocks = ds.getDatablocks();
			Assert.Equal(2, blocks.Count);
			Assert.Equal(new float[] { 50000, 1250, 22 }, ((Datablock)blocks[1]).getValues());
			Assert.Equal(file, ds.getFilename());

			// no file is made for a missing name; a file of zeros is refused; each failure lets go of its file
			string missing = Setup.TempFile("missing.dat");
			File.Delete(missing);
			// The load must fail without leaving an empty file under the missing name.
			Assert.Throws<FileNotFoundException>(() => ds.load(missing));
			Assert.False(File.Exists(missing));
			string zeros = Setup.TempFile("zeros.dat");
			File.WriteAllBytes(zeros, new byte[40]);
			Assert.ThrowsAny<System.Exception>(() => ds.load(zeros));
			// Rewriting would fail with an IOException if the failed load still held the file
			// open.
			File.WriteAllBytes(zeros, new byte[40]);
			ds.reset();
			// After reset the dataset holds nothing, and saving it over the zeros file is expected
			// to throw.
			Assert.ThrowsAny<System.Exception>(() => ds.saveAs(zeros));
			File.WriteAllBytes(zeros, new byte[40]);
		}

		[Fact]
		public void EcuFileLoadsAsLoadedData()
		{
			string file = Setup.TempFile("tables.ecu");
			new CachedECU().saveAs(file);

			ECU loaded = new ECU();
			// A plain ECU that loads a file takes its tables as loaded data rather than as a cache
			// read from the car.
			loaded.load(file);

			Assert.True(loaded.isLoadedData());
			Assert.Equal(4321, loaded.getSerialNum());
			Assert.Equal(ECUMap.ECU_95_V2_ID, loaded.getECUID(false));
			Assert.Equal(new int[] { -3, -2, -1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 200, 7 }, loaded.getFuelTable());
			Assert.Equal(new int[] { -5, 10, 9 }, loaded.getTPSTable());
			Assert.False(loaded.hasReadCapability(ECU.KNOCK_V1_CAPABILITY_MASK));
			// Knock was not in the saved capability mask, so asking for it fails instead of
			// returning an empty table.
			Assert.Throws<NotLoadedException>(() => loaded.getKnockTable());

			// saved again with no ECU on line, the file keeps the loaded ECU's identity
			string copy = Setup.TempFile("copy.ecu");
			// The identity must come from the loaded data, because no ECU is on line to report
			// one.
			loaded.saveAs(copy);
			ECU again = new ECU();
			again.load(copy);
			Assert.Equal(4321, again.getSerialNum());
			Assert.Equal(ECUMap.ECU_95_V2_ID, again.getECUID(false));

			loaded.resetLoadedData();
			Assert.False(loaded.isLoadedData());

			// a file of zeros is no ECU file, and the failed load lets go of it
			string zeros = Setup.TempFile("zeros.ecu");
			File.WriteAllBytes(zeros, new byte[40]);
			// The load throws, and the object's earlier reset state stays in place, so
			// isLoadedData is still false.
			Assert.Throws<IOException>(() => loaded.load(zeros));
			Assert.False(loaded.isLoadedData());
			File.WriteAllBytes(zeros, new byte[40]);
		}
	}
}
