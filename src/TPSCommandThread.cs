/*
 * Loads the ECU's throttle-position settings into the TPS dialog and writes the edited values
 * back. getData fills tpsData, doGet shows it on the dialog's UI thread, and Looping waits for OK
 * or Cancel. OK runs doUIupdate and then pushData. tpsData holds the offset in slot 0, the scale
 * as a value relative to 128 in slot 1, and flag bits in slot 2.
 */
using System;
using System.Windows.Forms;

using drarono.data;
using Environment = drarono.data.Environment;

namespace drarono
{
	public class TPSCommandThread:CommandThread
	{
		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		public TPS tpsDialog;
		internal int[] tpsData;

		public TPSCommandThread()
		{
			tpsDialog = new TPS();
			parentFrame=tpsDialog;
			
			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);

		}

		public override bool getData()
		{
			tpsData = Environment.getECU().getTPSTable();
			return true;
		}

		public override bool doGet()
		{
			if (tpsDialog==null)
			{
				tpsDialog = new TPS();
				parentFrame = tpsDialog;
				parentFrame = tpsDialog;
			}
			// Without the TPS version-1 read capability this shows a message and returns false.
			// Otherwise Invoke runs DataUpdate on the dialog's thread, which needs tpsData already
			// filled by getData.
			if (Environment.getECU().hasReadCapability(drarono.ecucomm.ECU.TPS_V1_CAPABILITY_MASK))
			{
				tpsDialog.Invoke(new EventHandler(this.DataUpdate));
			}
			else
			{
				MessageBox.Show("ECU version mismatch.  Please upgrade logger software.", "FAILED");
				return false;
			}
			return true;

		}

		public  override void doUIupdate()
		{
			if (Environment.getECU().hasReadCapability(drarono.ecucomm.ECU.TPS_V1_CAPABILITY_MASK))
			{
				tpsData[0] = tpsDialog.getTPSOffset();
				int v_scale = tpsDialog.getTPSScale();
				// Converts the dialog percentage to the table value: 150% gives 150/100*128 = 192,
				// plus 0.5 for rounding, minus 128 = 64. 100% gives 0, and any negative percentage
				// clamps to -128.
				float calc = v_scale / 100f * 128f;
				if (calc < 0)
					calc = 0;
				else
					calc += 0.5f;
				tpsData[1] = (int) calc - 128;
				// These bits are the same ones DataUpdate decodes: 8 adjust TPS, 2 disable idle, 4
				// moving idle, 1 fake idle.
				int v_flag = 0;
				if (tpsDialog.getAdjustTPS())
					v_flag |= 8;
				if (tpsDialog.getDisableIdle())
					v_flag |= 2;
				if (tpsDialog.getMovingIdle())
					v_flag |= 4;
				if (tpsDialog.getFakeIdle())
					v_flag |= 1;
				tpsData[2] = v_flag;
			}
		}
		public  override void  pushData()
		{
			try
			{
				Environment.getECU().setTPSTable(tpsData);
			}
			catch (System.Exception ex)
			{
				this.failureException = ex;
				this.cleanuprun();
				this.gotevent = true;
			}
		}

		public void handleok()
		{
			doUIupdate();
			tpsDialog.Enabled = false;
			tpsDialog.Text = "Writing.....";
			pushData();
			this.gotevent = true;
		}
		public void handlecancel()
		{
			this.gotevent = true;
		}

		public override void Looping()
		{
			tpsDialog.Invoke(new EventHandler(this.Settext));
			tpsDialog.Attachok(this.eventok);
			tpsDialog.Attachcancel(this.eventcancel);
			// Polls every 300 ms until handleok, handlecancel or a failed pushData sets gotevent.
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			tpsDialog.Remcancel(this.eventcancel);
			tpsDialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			tpsDialog.setAdjustTPS(((tpsData[2] & 8) != 0));
			tpsDialog.setTPSOffset(tpsData[0]);
			// Inverse of doUIupdate: a stored 64 gives (64+128)/128*100 = 150, plus 0.5, then
			// truncated to 150.
			float percent = (tpsData[1] + 128f) / 128f * 100f;
			if (percent < 0)
				percent = 0;
			else
				percent += 0.5f;
			tpsDialog.setTPSScale((int) percent);
			tpsDialog.setDisableIdle(((tpsData[2] & 2) != 0));
			tpsDialog.setMovingIdle(((tpsData[2] & 4) != 0));
			tpsDialog.setFakeIdle(((tpsData[2] & 1) != 0));
		}

		private void Settext(object o, System.EventArgs e)
		{
			tpsDialog.Text = "TPS Dialog";
			tpsDialog.Enabled = true;
		}

		private void CloseDialog(object o, System.EventArgs e)
		{
			tpsDialog.Close();
		}



	}
}
