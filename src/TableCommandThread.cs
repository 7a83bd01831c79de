/*
 * Shared read, edit and write flow for single-table screens. getData fills values through the
 * subclass's readTable, doGet checks the capability and fills the grid through Invoke, and Looping
 * attaches OK and Cancel, then polls gotevent every 300 ms. OK copies the grid back with
 * doUIupdate and calls writeTable, while Cancel only ends the loop.
 */
using System;
using System.Windows.Forms;

using drarono.ecucomm;
using Environment = drarono.data.Environment;

namespace drarono
{
	/// <summary>
	/// Base of the command threads of the screens that show one ECU table a row a value: the table is
	/// read on the thread, shown through Invoke, and written back on OK, as TPSCommandThread does.
	/// </summary>
	public abstract class TableCommandThread : CommandThread
	{
		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		public TuningDialog dialog;
		/// <summary>
		/// Held between readTable and writeTable; its length decides how many grid rows are filled
		/// and read back.
		/// </summary>
		internal int[] values;
		private string title;
		/// <summary>
		/// The mask that doGet checks before showing anything.
		/// </summary>
		private int capability;

		protected TableCommandThread(TuningDialog _dialog, string _title, int _capability)
		{
			dialog = _dialog;
			parentFrame = dialog;
			title = _title;
			capability = _capability;

			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);
		}

		protected abstract int[] readTable(ECU ecu);

		protected abstract void writeTable(ECU ecu, int[] table);

		public override bool getData()
		{
			values = readTable(Environment.getECU());
			return true;
		}

		public override bool doGet()
		{
			if (Environment.getECU().hasReadCapability(capability))
			{
				dialog.Invoke(new EventHandler(this.DataUpdate));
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
			// The loop runs over values rather than grid rows, so the length read from the ECU is
			// what gets written; GetValue also clamps each row to its range.
			for (int i = 0; i < values.Length; i++)
				values[i] = dialog.GetValue(i);
		}

		public override void pushData()
		{
			try
			{
				writeTable(Environment.getECU(), values);
			}
			catch (System.Exception ex)
			{
				// The exception is kept on the thread, and gotevent ends Looping's wait.
				this.failureException = ex;
				this.cleanuprun();
				this.gotevent = true;
			}
		}

		public void handleok()
		{
			doUIupdate();
			dialog.Enabled = false;
			dialog.Text = "Writing.....";
			pushData();
			this.gotevent = true;
		}

		public void handlecancel()
		{
			this.gotevent = true;
		}

		public override void Looping()
		{
			dialog.Invoke(new EventHandler(this.Settext));
			dialog.Attachok(this.eventok);
			dialog.Attachcancel(this.eventcancel);
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			dialog.Remcancel(this.eventcancel);
			dialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			// setCapability runs before the values are set, because screens such as RPMS add their
			// rows there.
			dialog.setCapability();
			for (int i = 0; i < values.Length; i++)
				dialog.SetValue(i, values[i]);
		}

		private void Settext(object o, System.EventArgs e)
		{
			dialog.Text = title;
			dialog.Enabled = true;
		}
	}
}
