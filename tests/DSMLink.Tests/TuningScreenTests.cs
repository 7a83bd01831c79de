using System;
using System.Threading;
using System.Windows.Forms;
using drarono;
using drarono.ecucomm;
using Xunit;
using Environment = drarono.data.Environment;

namespace DSMLink.Tests
{
	public class TuningScreenTests : IClassFixture<StandIn>
	{
		StandIn standIn;

		public TuningScreenTests(StandIn _standIn)
		{
			standIn = _standIn;
			Environment.getECU().setOnline(false);
		}

		/// <summary>Starts a screen's command thread as Form1 does, once its table shows.</summary>
		internal static Thread Open(CommandThread command, Form dialog, string title)
		{
			Thread worker = UI.Start(command);
			// The wait is on the title, which shows the screen is up and ready for input.
			Assert.True(UI.WaitFor(() => dialog.Text == title));
			return worker;
		}

		internal static void Close(Thread worker, Form dialog)
		{
			// The command thread must end within 10 s, and it must have disposed its screen.
			Assert.True(worker.Join(10000));
			Assert.True(dialog.IsDisposed);
		}

		internal static void AssertFieldsEnabled(CommandThread command, Form dialog, string title)
		{
			Thread worker = Open(command, dialog, title);
			UI.Do(() =>
			{
				Button cancel = null;
				foreach (Control field in dialog.Controls)
				{
					// The control's text is the assertion message, so a failure names the disabled
					// field.
					Assert.True(field.Enabled, field.Text);
					if (field.Text == "Cancel")
						cancel = (Button)field;
				}
				// This throws if the screen has no control with the text Cancel.
				cancel.PerformClick();
			});
			Close(worker, dialog);
		}

		[Fact]
		public void TimingShowsTheTableAndWritesAnEditOnOk()
		{
			TimingCommandThread command = UI.Do(() => new TimingCommandThread());
			Timing dialog = command.tmgDialog;
			Thread worker = Open(command, dialog, "Timing Dialog");
			UI.Do(() =>
			{
				Assert.Equal(-2, dialog.GetValue(3));
				dialog.SetValue(0, 5);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			// Row 0 is stored one byte on, at index 1, and 5 is written as 128 + 5 = 133.
			Assert.Equal(133, standIn.Ecu.getTable(ECU.IGN_TABLE_V1_CAPABILITY_ID)[1]);
		}

		[Fact]
		public void CancelWritesNothing()
		{
			TimingCommandThread command = UI.Do(() => new TimingCommandThread());
			Timing dialog = command.tmgDialog;
			Thread worker = Open(command, dialog, "Timing Dialog");
			UI.Do(() =>
			{
				dialog.SetValue(1, 9);
				dialog.Notifycancel();
			});
			Close(worker, dialog);
			// Cancel leaves byte 2 at 128, which stands for 0 in this encoding, even though row 1
			// was edited to 9.
			Assert.Equal(128, standIn.Ecu.getTable(ECU.IGN_TABLE_V1_CAPABILITY_ID)[2]);
		}

		[Fact]
		public void FuelShowsTheAdjustmentsAndRawBytesAndWritesThem()
		{
			FuelCommandThread command = UI.Do(() => new FuelCommandThread());
			TuningDialog dialog = command.dialog;
			Thread worker = Open(command, dialog, "Fuel Dialog");
			UI.Do(() =>
			{
				Assert.Equal(6, dialog.GetValue(3));
				Assert.Equal(-4, dialog.GetValue(8));
				dialog.SetValue(1, 3);
				dialog.SetValue(16, 7);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			int[] table = standIn.Ecu.getTable(ECU.FUEL_TABLE_V1_CAPABILITY_ID);
			// Row 1, adjusted by 3, is stored at byte 2 as 128 + 3 = 131.
			Assert.Equal(131, table[2]);
			// Row 16 is a raw byte, written as entered at index 17 with no offset.
			Assert.Equal(7, table[17]);
		}

		[Fact]
		public void AirflowConvertsMafPercentsAndSpeedDensityOffsets()
		{
			MAFCommandThread command = UI.Do(() => new MAFCommandThread());
			MAF dialog = command.MAFDialog;
			Thread worker = Open(command, dialog, "MAF Dialog");
			UI.Do(() =>
			{
				Assert.Equal(2, dialog.GetValue(2));
				Assert.Equal(100, dialog.GetValue(9));
				Assert.Equal(1600, dialog.getMAFClamp());
				Assert.Equal(3, dialog.getMAFSelect());
				Assert.False(dialog.SDEnable);
				dialog.SetValue(0, 10);
				dialog.SetValue(9, 110);
				dialog.setMAFClamp(800);
				dialog.setMAFSelect(5);
				dialog.SDEnable = true;
				dialog.Notifyok();
			});
			// Only the thread's end is awaited here; the screen's disposal is not checked.
			Assert.True(worker.Join(10000));
			int[] maf = standIn.Ecu.getTable(ECU.MAF_COMP_V2_CAPABILITY_ID);
			int[] sd = standIn.Ecu.getTable(ECU.SPEED_DENSITY_V1_CAPABILITY_ID);
			Assert.Equal(128 + 13, maf[0]);
			Assert.Equal(5, maf[9]);
			// Row 0's value of 10 lands as 128 + 13 in both the MAF and the speed density tables.
			Assert.Equal(128 + 13, sd[0]);
			// Turning on speed density sets the top bit, 0x80, of byte 19.
			Assert.Equal(0x80 | 32, sd[19]);
		}

		[Fact]
		public void RpmsShowsRpmAndRoundTripsThroughTheRevPeriod()
		{
			RPMSCommandThread command = UI.Do(() => new RPMSCommandThread());
			TuningDialog dialog = command.dialog;
			Thread worker = Open(command, dialog, "RPMS Dialog");
			UI.Do(() =>
			{
				Assert.Equal(848, dialog.GetValue(0));
				// 6996 rather than a round number, because the screen converts from a whole rev
				// period.
				Assert.Equal(6996, dialog.GetValue(1));
				dialog.SetValue(1, 7000);
				dialog.SetValue(3, 6000);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			int[] table = standIn.Ecu.getTable(ECU.RPM_CONTROL_V2_CAPABILITY_ID);
			Assert.Equal(536, table[1] * 256 + table[2]);
			// Periods are sixteen-bit, high byte first; 7000 rpm is written as 536 and 6000 rpm as
			// 625.
			Assert.Equal(625, table[5] * 256 + table[6]);

			ECU ecu = Environment.getECU();
			ecu.setOnline(false);
			// Read back from the cache offline, 536 shows as 6996, not the 7000 entered, while 625
			// returns 6000 exactly.
			Assert.Equal(new int[] { 848, 6996, 4002, 6000, 0, 0 }, ecu.getRPMTable());
		}

		[Fact]
		public void TpsScalesThePercentAndPacksTheFlags()
		{
			TPSCommandThread command = UI.Do(() => new TPSCommandThread());
			TPS dialog = command.tpsDialog;
			Thread worker = Open(command, dialog, "TPS Dialog");
			UI.Do(() =>
			{
				Assert.Equal(100, dialog.getTPSScale());
				Assert.False(dialog.getAdjustTPS());
				dialog.setAdjustTPS(true);
				dialog.setTPSOffset(-5);
				dialog.setTPSScale(150);
				dialog.setMovingIdle(true);
				dialog.Notifyok();
			});
			Close(worker, dialog);
			// The flags byte gets 8 | 4 from the two switches that were set.
			Assert.Equal(new int[] { 5, 192, 8 | 4 }, standIn.Ecu.getTable(ECU.TPS_V1_CAPABILITY_ID));

			// loaded with Adjust TPS and Enable Idle Sw on, the fields they govern take input
			command = UI.Do(() => new TPSCommandThread());
			AssertFieldsEnabled(command, command.tpsDialog, "TPS Dialog");
		}
	}
}
