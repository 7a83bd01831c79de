using System;
using System.Windows.Forms;

using drarono.ecucomm;
using Environment = drarono.data.Environment;

namespace drarono
{
	/// <summary>
	/// ECU > Nitrous: reads and writes the N2O table through the Nitrous screen. The table's bytes:
	///   0 activate above, rpm / 32;  1 and below, rpm / 32 (above 2000 rpm on a V2 ECU, which the screen adds);
	///   2 and TPS above, %;  3 and speed above, mph;  4 and knock below, deg;
	///   5 flags: 0x01 nitrous control enabled, 0x40 the Misc screen's FPS (kept as read);
	///   6 (V2 only) retard timing by, deg.
	/// </summary>
	public class N2oCommandThread : CommandThread
	{
		internal const int N2O_ENABLE_FLAG = 0x01;

		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		public Nitrous n2oDialog;
		internal int[] n2oData;

		public N2oCommandThread()
		{
			n2oDialog = new Nitrous();
			parentFrame = n2oDialog;

			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);
		}

		public override bool getData()
		{
			n2oData = Environment.getECU().getN2OTable();
			return true;
		}

		public override bool doGet()
		{
			if (Environment.getECU().hasReadCapability(ECU.N2O_V1_CAPABILITY_MASK | ECU.N2O_V2_CAPABILITY_MASK))
			{
				n2oDialog.Invoke(new EventHandler(this.DataUpdate));
			}
			else
			{
				MessageBox.Show("ECU version mismatch.  Please upgrade logger software.", "FAILED");
				return false;
			}
			return true;
		}

		public override void doUIupdate()
		{
			// Integer division truncates. 3000 rpm is stored as 93 and shows again as 2976.
			n2oData[0] = n2oDialog.getLoRPM() / 32;
			n2oData[1] = n2oDialog.getHiRPM() / 32;
			n2oData[2] = n2oDialog.getTPS();
			n2oData[3] = n2oDialog.getSpeed();
			n2oData[4] = n2oDialog.getKnock();
			// Only the enable bit changes, so the FPS bit 0x40 in byte 5 stays as read.
			if (n2oDialog.getN2OEnable())
				n2oData[5] |= N2O_ENABLE_FLAG;
			else
				n2oData[5] &= ~N2O_ENABLE_FLAG;
			// Byte 6 exists only when the table read has more than six entries.
			if (n2oData.Length > 6)
				n2oData[6] = n2oDialog.getTiming();
		}

		public override void pushData()
		{
			try
			{
				Environment.getECU().setN2OTable(n2oData);
			}
			catch (System.Exception ex)
			{
				// Sets gotevent so that Looping ends after a failed write.
				this.failureException = ex;
				this.cleanuprun();
				this.gotevent = true;
			}
		}

		public void handleok()
		{
			doUIupdate();
			n2oDialog.Enabled = false;
			n2oDialog.Text = "Writing.....";
			pushData();
			this.gotevent = true;
		}

		public void handlecancel()
		{
			this.gotevent = true;
		}

		public override void Looping()
		{
			n2oDialog.Invoke(new EventHandler(this.Settext));
			n2oDialog.Attachok(this.eventok);
			n2oDialog.Attachcancel(this.eventcancel);
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			n2oDialog.Remcancel(this.eventcancel);
			n2oDialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			n2oDialog.setCapability();
			n2oDialog.setLoRPM(n2oData[0] * 32);
			n2oDialog.setHiRPM(n2oData[1] * 32);
			n2oDialog.setTPS(n2oData[2]);
			n2oDialog.setSpeed(n2oData[3]);
			n2oDialog.setKnock(n2oData[4]);
			n2oDialog.setN2OEnable((n2oData[5] & N2O_ENABLE_FLAG) != 0);
			if (n2oData.Length > 6)
				n2oDialog.setTiming(n2oData[6]);
		}

		private void Settext(object o, System.EventArgs e)
		{
			n2oDialog.Text = "Nitrous Dialog";
			n2oDialog.Enabled = true;
		}
	}
}
