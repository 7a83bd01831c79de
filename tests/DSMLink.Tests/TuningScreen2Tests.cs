using System;
using System.Threading;
using drarono;
using drarono.ecucomm;
using drarono.standin;
using Xunit;
using Environment = drarono.data.Environment;
using static DSMLink.Tests.TuningScreenTests;

namespace DSMLink.Tests
{
	public class TuningScreen2Tests : IClassFixture<StandIn>
	{
		StandIn standIn;

		public TuningScreen2Tests(StandIn _standIn)
		{
			standIn = _standIn;
			// Going offline makes each command connect afresh to the fixture's port.
			Environment.getECU().setOnline(false);
			Environment.set_PortID(standIn.Ecu.getPort().ToString());
		}

		/// <summary>Edits one row of a table screen and returns what the stand-in then holds.</summary>
		int[] EditRow(TableCommandThread command, string title, int row, int shown, int value, int capabilityID)
		{
			Thread worker = Open(command, command.dialog, title);
			UI.Do(() =>
			{
				// The shown value is checked before the edit, so both the read and the write
				// conversions are covered.
				Assert.Equal(shown, command.dialog.GetValue(row));
				command.dialog.SetValue(row, value);
				command.dialog.Notifyok();
			});
			Close(worker, command.dialog);
			return standIn.Ecu.getTable(capabilityID);
		}

		[Fact]
		public void AntilagWritesItsSignedValue()
		{
			int[] table = EditRow(UI.Do(() => new ALSCommandThread()), "Antilag Dialog", 2, 0, -5, ECU.ALS_V1_CAPABILITY_ID);
			// -5 in row 2 is written as 128 - 5 = 123.
			Assert.Equal(new int[] { 0, 100, 123, 50, 20, 0, 0 }, table);
		}

		[Fact]
		public void KnockWritesItsValues()
		{
			// Row 1 goes from 40 to 50; the other row keeps its 20.
			Assert.Equal(new int[] { 20, 50 }, EditRow(UI.Do(() => new KnockCommandThread()), "Knock Dialog", 1, 40, 50, ECU.KNOCK_V1_CAPABILITY_ID));
		}

		[Fact]
		public void DashWritesItsSixteenBitValues()
		{
			int[] table = EditRow(UI.Do(() => new DashCommandThread()), "Dash Dialog", 1, 8000, 7000, ECU.DASH_V1_CAPABILITY_ID);
			// Sixteen-bit values are written high byte first: 7000 = 0x1B58 at bytes 1 and 2, and
			// 3000 = 0x0BB8 at bytes 3 and 4.
			Assert.Equal(new int[] { 0, 0x1B, 0x58, 0x0B, 0xB8, 100, 150, 0 }, table);
		}

		[Fact]
		public void NitrousMapsRpmStepsTheV2OffsetTimingAndTheEnableFlag()
		{
			N2oCommandThread command = UI.Do(() => new N2oCommandThread());
			Nitrous dialog = command.n2oDialog;
			Thread worker = Open(command, dialog, "Nitrous Dialog");
			UI.Do(() =>
			{
				Assert.Equal(3008, dialog.getLoRPM());
				Assert.Equal(6992 - 2000, dialog.getHiRPM());
				Assert.Equal(80, dialog.getTPS());
				Assert.Equal(3, dialog.getTiming());
				Assert.False(dialog.getN2OEnable());
				dialog.setN2OEnable(true);
				dialog.setLoRPM(3500);
				dialog.setHiRPM(7000 - 2000);
				dialog.setTiming(5);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			// RPM is stored in steps of 32. 3500 / 32 = 109.4 is written as 109, and 5000 / 32 =
			// 156.25 as 156, which shows again as 156 * 32 = 4992. Byte 5 carries the enable flag
			// 0x01, and byte 6 the timing of 5.
			Assert.Equal(new int[] { 109, 156, 80, 30, 4, 0x01, 5 }, standIn.Ecu.getTable(ECU.N2O_V2_CAPABILITY_ID));

			command = UI.Do(() => new N2oCommandThread());
			// Reopened with the enable flag now set, every field of the nitrous screen must take
			// input.
			TuningScreenTests.AssertFieldsEnabled(command, command.n2oDialog, "Nitrous Dialog");
		}

		[Fact]
		public void MiscPacksToolsInjectorsBitsAndTheFpsBit()
		{
			MiscCommandThread command = UI.Do(() => new MiscCommandThread());
			Misc dialog = command.miscDialog;
			Thread worker = Open(command, dialog, "Miscellaneous");
			UI.Do(() =>
			{
				Assert.True(dialog.getFuelPump());
				Assert.False(dialog.getFPS());
				dialog.setFuelPump(false);
				dialog.setEGR(true);
				dialog.setBCS(true);
				dialog.setInjMask(ECU.INJ_CYL_1_MASK | ECU.INJ_CYL_2_MASK);
				dialog.setInvertClutch(true);
				dialog.setIATBaro(true);
				dialog.setFPS(true);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			// The misc tools and misc bits tables get the packed switches; the exact bit layout is
			// fixed by these expected bytes.
			Assert.Equal(new int[] { 0x30, 0, 0x09 }, standIn.Ecu.getTable(ECU.MISC_TOOLS_V2_CAPABILITY_ID));
			Assert.Equal(new int[] { 0x09 }, standIn.Ecu.getTable(ECU.MISC_BITS_V2_CAPABILITY_ID));
			// The FPS switch is stored as bit 0x40 of byte 5 of the nitrous table, not in the misc
			// tables.
			Assert.Equal(0x40, standIn.Ecu.getTable(ECU.N2O_V2_CAPABILITY_ID)[5] & 0x40);
		}

		[Fact]
		public void OnAV1EcuNitrousHasNoOffsetOrTimingAndMiscPacksTheFans()
		{
			ECUStandIn v1 = new ECUStandIn(false, false);
			v1.start(0);
			Environment.set_PortID(v1.getPort().ToString());
			try
			{
				N2oCommandThread n2o = UI.Do(() => new N2oCommandThread());
				Thread worker = Open(n2o, n2o.n2oDialog, "Nitrous Dialog");
				UI.Do(() =>
				{
					Assert.Equal(4992, n2o.n2oDialog.getHiRPM());
					n2o.n2oDialog.setHiRPM(6400);
					n2o.n2oDialog.Notifyok();
				});
				Close(worker, n2o.n2oDialog);
				// The V1 table is six bytes long with no timing byte; 6400 / 32 = 200.
				Assert.Equal(new int[] { 94, 200, 80, 30, 4, 0 }, v1.getTable(ECU.N2O_V1_CAPABILITY_ID));

				MiscCommandThread misc = UI.Do(() => new MiscCommandThread());
				worker = Open(misc, misc.miscDialog, "Miscellaneous");
				UI.Do(() =>
				{
					misc.miscDialog.setFans(true);
					misc.miscDialog.setInvertCAS(true);
					misc.miscDialog.Notifyok();
				});
				Close(worker, misc.miscDialog);
				Assert.Equal(new int[] { 0x83 }, v1.getTable(ECU.MISC_BITS_V1_CAPABILITY_ID));
			}
			finally
			{
				Environment.getECU().setOnline(false);
				v1.stop();
			}
		}

		[Fact]
		public void DtcListsCodesWithDescriptionsAndClears()
		{
			DTCCommnadThread command = UI.Do(() => new DTCCommnadThread());
			DTC dialog = command.dtcDialog;
			Thread worker = Open(command, dialog, "DTC Dialog");
			UI.Do(() =>
			{
				Assert.Equal("P0130 02 sensor circuit malfunction (front)", dialog.getListed()[0]);
				Assert.Equal(3, dialog.getListed().Count);
				dialog.Notifyzero();
				Assert.Equal(new System.Collections.ArrayList { "No stored codes" }, dialog.getListed());
				dialog.Notifyok();
			});
			Close(worker, dialog);
			Assert.Equal(0, standIn.Ecu.getDTCCount());
		}
	}
}
