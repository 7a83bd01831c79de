using System.Collections;
using System.IO;
using System.Threading;
using drarono.data;
using drarono.ecucomm;
using Xunit;
using NotSupportedException = drarono.data.NotSupportedException;

namespace DSMLink.Tests
{
	public class ECULinkTests : IClassFixture<StandIn>
	{
		StandIn standIn;
		ECU ecu = Environment.getECU();

		public ECULinkTests(StandIn _standIn)
		{
			standIn = _standIn;
			ecu.setOnline(false);
			ecu.resetLoadedData();
		}

		[Fact]
		public void OnlineReadsIdSerialAndCapabilitiesAndOfflineCloses()
		{
			ecu.setOnline(true);
			Assert.True(ecu.isOnline());
			Assert.Equal(ECUMap.ECU_95_V2_ID, ecu.getECUID(true));
			Assert.Equal(0x1234, ecu.getSerialNum(true));
			Assert.True(ecu.hasECUCapability(ECU.N2O_V2_CAPABILITY_MASK, false));
			Assert.False(ecu.hasECUCapability(ECU.N2O_V1_CAPABILITY_MASK, false));
			ecu.setOnline(false);
			Assert.False(ecu.isOnline());
			Assert.False(ecu.hasECUCapability(ECU.N2O_V2_CAPABILITY_MASK, false));
		}

		[Fact]
		public void TablesReadFromAndWriteToTheEcu()
		{
			Assert.Equal(new int[] { 20, 40 }, ecu.getKnockTable());
			ecu.setKnockTable(new int[] { 25, 45 });
			Assert.Equal(new int[] { 25, 45 }, standIn.Ecu.getTable(ECU.KNOCK_V1_CAPABILITY_ID));
			int[] rpm = ecu.getRPMTable();
			Assert.Equal(new int[] { 848, 6996, 4002, 5000, 0, 0 }, rpm);
			// an array edited after its write is written again
			rpm[3] = 5500;
			ecu.setRPMTable(rpm);
			rpm[3] = 6000;
			ecu.setRPMTable(rpm);
			// After the cache reset the table is read again, so 6000 shows the second write of the
			// same array went through.
			ecu.resetCacheTables();
			Assert.Equal(6000, ecu.getRPMTable()[3]);
			Assert.Throws<NotSupportedException>(() => ecu.checkWriteCapability(ECU.FAN_CONTROL_V1_CAPABILITY_MASK));
		}

		[Fact]
		public void CaptureWritesADatFileWhoseBlocksLoadBack()
		{
			Dataset ds = Dataset.getInstance();
			string file = Setup.TempFile("capture.dat");
			new ECUMap();	// a map made later keeps the known locations
			// a start that finds no ECU lets go of its file for the next try
			ds.readECUTOC();
			ecu.setOnline(false);
			Environment.set_PortID("1");
			Assert.ThrowsAny<System.Exception>(() => ds.startCapture(file));
			Environment.set_PortID(standIn.Ecu.getPort().ToString());
			ds.startCapture(file);
			Assert.True(ecu.isStreaming());
			Thread.Sleep(1000);
			ds.stopCapture();
			Assert.False(ecu.isStreaming());
			int captured = ds.getDatablocks().Count;
			// The 1 s capture leaves room for many frames; only five are required.
			Assert.True(captured >= 5);

			ds.reset();
			ds.load(file);
			Assert.Equal("RawMPR", ds.getTOC().getVals()[0]);
			ArrayList blocks = ds.getDatablocks();
			Assert.Equal(captured, blocks.Count);
			float[] first = ((Datablock)blocks[0]).getValues();
			float[] last = ((Datablock)blocks[blocks.Count - 1]).getValues();
			Assert.InRange(first[1], 3750000f / 6500, 3750000f / 800);
			// Column 0 is a time in microseconds, so the capture must span 0.5 to 2 s.
			Assert.InRange(last[0] - first[0], 500000f, 2000000f);
		}

		[Fact]
		public void TheReadThreadDropsANoisyFrameAndHandsEachReplyOnlyToItsCommand()
		{
			// a reply to command 2 with a wrong checksum, then a whole reply to command 4
			ECUCmdInputStream noisy = new ECUCmdInputStream(new MemoryStream(new byte[] { 0x82, 1, 7, 0x00, 0x84, 1, 7, 0x8C }));
			noisy.Run();
			ECUCmd reply = noisy.waitReply(4, 1000);
			Assert.NotNull(reply);
			Assert.Equal(7, reply.getData(0));

			ECUCmdInputStream closed = new ECUCmdInputStream(new MemoryStream(new byte[] { 0x84, 1, 7, 0x8C }));
			closed.Run();
			// The only reply is for command 4, so a wait for command 2 times out with null after
			// 1000 ms.
			Assert.Null(closed.waitReply(2, 1000));
		}

		[Fact]
		public void DtcsListAndClear()
		{
			ArrayList dtcs = ecu.getDTCs();
			Assert.Equal(new ArrayList { 0x0130, 0x0420, 0x1400 }, dtcs);
			// The code at index 1 is 0x0420.
			Assert.Equal("Catalyst efficiency below threshold", ECUDTC.getDTCDesc(ecu.getECUID(true), (int)dtcs[1]));
			ecu.clearDTCs();
			Assert.Empty(ecu.getDTCs());
		}

		[Fact]
		public void FetchedTablesSaveToAnEcuFileThatLoadsAsLoadedData()
		{
			ecu.fetchAll();
			string file = Setup.TempFile("fetched.ecu");
			ecu.saveAs(file);
			ecu.setOnline(false);

			ecu.load(file);
			Assert.True(ecu.isLoadedData());
			Assert.Equal(standIn.Ecu.getTable(ECU.TPS_V1_CAPABILITY_ID)[1] - 128, ecu.getTPSTable()[1]);
			Assert.False(ecu.isOnline());
			ecu.resetLoadedData();
		}
	}
}
