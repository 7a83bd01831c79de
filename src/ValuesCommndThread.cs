using System;
using System.Windows.Forms;

using drarono.data;

namespace drarono
{
	/// <summary>Display > Values: chooses the values the graph and the text show.</summary>
	public class ValuesCommndThread : CommandThread
	{
		internal gotcancel eventcancel;
		internal gotokbtn eventok;
		public DataValuesDialog valuesDialog;

		public ValuesCommndThread()
		{
			valuesDialog = new DataValuesDialog();
			parentFrame = valuesDialog;

			eventok = new gotokbtn(this.handleok);
			eventcancel = new gotcancel(this.handlecancel);
		}

		public override bool getData()
		{
			// reads the ECU's TOC when there is none yet
			Dataset.getInstance().getTOC();
			return true;
		}

		public override bool doGet()
		{
			// initialize runs on the UI thread. Invoke makes the worker wait until it finishes.
			valuesDialog.Invoke(new EventHandler(this.DataUpdate));
			return true;
		}

		// the dialog itself applies the choice (doOKUpdate) or the property changes (doCancelUpdate)
		public override void doUIupdate()
		{
		}

		public override void pushData()
		{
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
			// Enables the dialog and sets its title before the handlers are attached.
			valuesDialog.Invoke(new EventHandler(this.Settext));
			valuesDialog.Attachok(this.eventok);
			valuesDialog.Attachcancel(this.eventcancel);
			// Polls every 300 ms until OK or Cancel sets gotevent.
			while (!this.gotevent)
			{
				System.Threading.Thread.Sleep(300);
			}
			valuesDialog.Remcancel(this.eventcancel);
			valuesDialog.Remok(this.eventok);
		}

		private void DataUpdate(object o, System.EventArgs e)
		{
			valuesDialog.initialize();
		}

		private void Settext(object o, System.EventArgs e)
		{
			valuesDialog.Text = "Values";
			valuesDialog.Enabled = true;
		}
	}
}
