/*
 * Runs the DTC screen: getData reads the ECU id and the stored codes, doGet hands them to the
 * dialog through Invoke, and Looping attaches OK, Cancel and Clear, then polls gotevent every 300
 * ms. Clear calls pushData, which erases the codes, reads them again and redraws. OK and Cancel
 * only end the loop, since nothing here is edited.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Environment = drarono.data.Environment;

namespace drarono
{
	/// <summary>ECU > DTC: lists the stored trouble codes; Clear erases them and shows the emptied list.</summary>
	public class DTCCommnadThread : CommandThread
	{
		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		internal gotzerobtn eventzero;
		public DTC dtcDialog;
		internal ArrayList dtcs;
		internal int ecuID;

		public DTCCommnadThread()
		{
			dtcDialog = new DTC();
			parentFrame = dtcDialog;

			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);
			eventzero = new gotzerobtn(this.handlezero);
		}

		public override bool getData()
		{
			// setDTCs needs the id to choose how codes are formatted.
			ecuID = Environment.getECU().getECUID(true);
			dtcs = Environment.getECU().getDTCs();
			return true;
		}

		public override bool doGet()
		{
			dtcDialog.Invoke(new EventHandler(this.DataUpdate));
			return true;
		}

		public override void doUIupdate()
		{
		}

		/// <summary>Clears the codes and reads them again.</summary>
		public override void pushData()
		{
			try
			{
				Environment.getECU().clearDTCs();
				dtcs = Environment.getECU().getDTCs();
				// Called directly rather than through Invoke, because the Clear click that leads
				// here already runs on the UI thread.
				DataUpdate(null, null);
			}
			catch (System.Exception ex)
			{
				// The exception is kept on the thread, and setting gotevent ends Looping's wait.
				this.failureException = ex;
				this.cleanuprun();
				this.gotevent = true;
			}
		}

		public void handlezero()
		{
			pushData();
		}

		public void handleok()
		{
			this.gotevent = true;
		}

		public void handlecancel()
		{
			this.gotevent = true;
		}

		public override void Looping()
		{
			dtcDialog.Invoke(new EventHandler(this.Settext));
			dtcDialog.Attachok(this.eventok);
			dtcDialog.Attachcancel(this.eventcancel);
			dtcDialog.Attachzero(this.eventzero);
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			// Detaching keeps later clicks on the dialog from reaching this finished thread.
			dtcDialog.Remzero(this.eventzero);
			dtcDialog.Remcancel(this.eventcancel);
			dtcDialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			dtcDialog.setDTCs(ecuID, dtcs);
		}

		private void Settext(object o, System.EventArgs e)
		{
			dtcDialog.Text = "DTC Dialog";
			dtcDialog.Enabled = true;
		}
	}
}
