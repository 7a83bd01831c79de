using System;
using System.Threading;
using System.Windows.Forms;
using drarono;

namespace drarono
{
	/// <summary>
	/// A command thread for retrieving/setting timing advance map
	/// </summary>
	public class TimingCommandThread : CommandThread
	{

		internal gotokbtn eventok;
		internal gotcancel eventcancel;
		internal int Row;	//Used by set and get values calls for storing values collected by UI thread
		internal int assign; //Used by set and get values calls for storing values collected by UI thread

		private int[] values;
		public Timing tmgDialog = null;

		public TimingCommandThread()
		{
			tmgDialog = new Timing();
			parentFrame = tmgDialog;
			eventok  = new gotokbtn(handleok);
			eventcancel = new gotcancel(handlecancel);
		}
		public override bool getData()
		{
			// Runs on the worker thread. doGet and doUIupdate index entries 0 to 15, so the table
			// must hold at least 16 values.
			values = data.Environment.getECU().getIgnAdvTable();
			return true;
		}

		////****  SetValues and GetValues are subroutines run in the Main UI thread

		/*******************
		 * Send the read timing values to the dialog
		 * @return boolean Success
		 */ 
		public override bool doGet()
		{
			if(tmgDialog == null){
				tmgDialog = new Timing();
                parentFrame = tmgDialog;
				parentFrame = tmgDialog;
			}


			if(data.Environment.getECU().hasReadCapability(drarono.ecucomm.ECU.IGN_TABLE_V1_CAPABILITY_MASK) )
			{
				for(int i=0; i<16; i++)
				{
					// Invoke waits until setvalue has run on the UI thread, so Row and assign are
					// not overwritten before they are read.
					assign = values[i];    //Store the read value so that it will be ready to be sent to the UI thread
					Row = i;
					tmgDialog.Invoke(new EventHandler(setvalue)); //Send command to UI thread to write the value
				}
				Row = 0;	//Reset row back to beginning to get ready for sending
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("ECU version mismatch.  Please upgrade logger software.","FAILED");
				return false;
			}
			return true;
		}

		public void setvalue(object o, EventArgs e)
		{
			tmgDialog.SetValue(Row, assign);
		}
		public void getvalue(object o, EventArgs e)
		{
			assign = tmgDialog.GetValue(Row);
		}
		public override void doUIupdate()
		{
			if(data.Environment.getECU().hasReadCapability(drarono.ecucomm.ECU.IGN_TABLE_V1_CAPABILITY_MASK) )
			{
				for(int i=0; i<16; i++)
				{
					Row = i;
					// Invoke returns only after getvalue has run, so assign then holds row i's
					// clamped value.
					tmgDialog.Invoke(new EventHandler(getvalue)); //Send command to UI thread to read the value
					values[i] = assign;    //Store the read value so that when it is sent to the ECU it is there
				}
			}
		}
		
		public override void pushData()
		{
			try
			{
				data.Environment.getECU().setIgnAdvTable(values);
			}
			catch(Exception ex)
			{
				// Keeps the exception and sets gotevent so the wait in Looping ends even when the
				// write fails.
				failureException = ex;
				cleanuprun();
				gotevent = true;
			}
		}

		public void handleok()
		{

			// The grid is read into values before the dialog is disabled and the table is written.
			doUIupdate();
			tmgDialog.Enabled = false;
			tmgDialog.Text = "Writing.....";
			pushData();

			// Ends the wait in Looping.
			gotevent = true;
		}

		public void closeDiag(System.Object o, System.EventArgs e)
		{
			//Properly release C1FlexGrid resources before closing and disposing of the dialog
			//This is necessary to avoid exception
			tmgDialog.TimingGrid.Dispose();
			tmgDialog.Close();
			tmgDialog.Dispose();
        }
			
		public void handlecancel()
		{
            //don't want to have to recover
			gotevent = true;
		}

		public override void Looping()
		{
			tmgDialog.Invoke(new EventHandler(Attachall));

			tmgDialog.Attachok(eventok);
			tmgDialog.Attachcancel(eventcancel);
			// Polls every 600 ms and returns only once OK, Cancel or a failed write sets gotevent.
			while(!gotevent)
			{
				System.Threading.Thread.Sleep(600);
			}
			// Removed after the wait so later clicks no longer reach this thread's handlers.
			tmgDialog.Remcancel(eventcancel);
			tmgDialog.Remok(eventok);
		}
		public void Attachall(System.Object o, System.EventArgs e)
		{
			tmgDialog.Text = "Timing Dialog";
			tmgDialog.Enabled=true;
		}
	}
}
