/*
 * Runs the captured values screen. getData only puts the ECU online, doGet has the dialog
 * initialize itself on the UI thread, and Looping waits for OK or Cancel. OK disables the form,
 * shows a writing title and calls pushData, which has the dialog push its own updates. Unlike the
 * table threads there is no doUIupdate step.
 */
using System;
using System.Windows.Forms;

using Environment = drarono.data.Environment;

namespace drarono
{
	/// <summary>Stream > Captured Values: chooses the extra locations the ECU logs.</summary>
	public class ECUCapturedValuesCommandThread : CommandThread
	{
		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		public CapturedValues capturedDialog;

		public ECUCapturedValuesCommandThread()
		{
			capturedDialog = new CapturedValues();
			parentFrame = capturedDialog;

			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);
		}

		public override bool getData()
		{
			// No table is read here; the thread only puts the ECU online before the dialog
			// initializes.
			Environment.getECU().setOnline(true);
			return true;
		}

		public override bool doGet()
		{
			capturedDialog.Invoke(new EventHandler(this.DataUpdate));
			return true;
		}

		public override void doUIupdate()
		{
		}

		public override void pushData()
		{
			try
			{
				capturedDialog.pushUpdates();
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
			capturedDialog.Enabled = false;
			capturedDialog.Text = "Writing.....";
			pushData();
			// gotevent is set even when the write fails, because pushData has already recorded the
			// exception.
			this.gotevent = true;
		}

		public void handlecancel()
		{
			this.gotevent = true;
		}

		public override void Looping()
		{
			capturedDialog.Invoke(new EventHandler(this.Settext));
			capturedDialog.Attachok(this.eventok);
			capturedDialog.Attachcancel(this.eventcancel);
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			capturedDialog.Remcancel(this.eventcancel);
			capturedDialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			capturedDialog.Initialize();
		}

		private void Settext(object o, System.EventArgs e)
		{
			capturedDialog.Text = "Captured Values";
			capturedDialog.Enabled = true;
		}
	}
}
