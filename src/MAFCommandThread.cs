/*
 * Lets the user view and edit two ECU tables in the MAF dialog: the MAF compensation table and the
 * SD table. getData reads both tables into the values and sdvalues arrays. doGet then scales them
 * to percentages and fills the dialog, and doUIupdate scales the edited cells back. pushData
 * writes both arrays to the ECU. The worker thread and the dialog's UI thread swap single cells
 * through the shared Row and assign fields, using synchronous Invoke calls. Looping polls gotevent
 * every 300 ms until OK, Cancel or a failed push sets it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using drarono.data;
using drarono.ecucomm;
using Environment = drarono.data.Environment;
namespace drarono
{
	//=========================================
	// Class: drarono.MAFCommandThread
	//
	//=========================================
	public class MAFCommandThread : CommandThread
	{
		//*******************************************************
		// Attributes
		//*******************************************************

		private const int CAP_MAFTABLE = 32;
		/// <summary>
		/// These are capability identifiers passed to hasReadCapability.
		/// </summary>
		private const int CAP_AFMTABLE = 256;
		private const int CAP_NEWDATA = 16384;
		/// <summary>
		/// Position 9 holds the value shown by setMAFSelect, just after the nine converted
		/// compensation rows, 0 to 8.
		/// </summary>
		private const int MAFVOLTAGE_INDEX = 9;
		/// <summary>
		/// In the SD table, position 19 packs the SD enable flag into bit 7, the clamp into bits 1
		/// to 6 and the MAP enable flag into bit 0.
		/// </summary>
		private const int MAFCONFIG_INDEX = 19;

		/// <summary>
		/// Attachall attaches these delegates to the dialog, and Removeall detaches them.
		/// </summary>
		internal gotokbtn eventok;
		internal gotcancel eventcancel;
		public MAF MAFDialog;
		private int[] values;
		private int[] sdvalues;
		/// <summary>
		/// Scratch cell index and value, shared between the worker thread and the UI callbacks;
		/// Invoke blocks until the callback has run.
		/// </summary>
		internal int Row,assign;

		//*******************************************************
		// Constructors
		//*******************************************************
		public MAFCommandThread()
		{
			this.MAFDialog = new MAF();
			parentFrame = MAFDialog;
			eventok = new gotokbtn(handleok);
			eventcancel = new gotcancel(handlecancel);
		}

		//*****************************************************
		// Operations
		//*****************************************************

		#region CommandThread overrides

		public override bool getData()
		{
			values = Environment.getECU().getMAFCompTable();
			sdvalues = Environment.getECU().getSDTable();
			return true;
		}

		//****************************************
		// Operation: doGet
		//
		//****************************************
		public override bool doGet()
		{
			if(MAFDialog == null)
			{
				this.MAFDialog = new MAF();
				parentFrame = MAFDialog;
			 	parentFrame = MAFDialog;
			}


			// The capabilities are set on the dialog before any cell is filled.
			MAFDialog.Invoke(new EventHandler(setCapability));
			
			ECU q = Environment.getECU();
			// Needs CAP_AFMTABLE plus either of the other two; otherwise it shows an error and
			// returns false.
			if((q.hasReadCapability(CAP_MAFTABLE) || 
				q.hasReadCapability(CAP_NEWDATA)) &&
				q.hasReadCapability(CAP_AFMTABLE))
			{

				for(int i = 0; i < 9; i++)
				{
					int temp = values[i];
					// Rounds half away from zero because the cast truncates toward zero. For
					// example, a raw 64 becomes 50.5 and then 50, while -32 becomes -25.5 and then
					// -25.
					float temp2 = temp / 128.0f * 100.0f;
					int val;
					if(temp2 < 0.0f)
						temp2 -= 0.5f;
					else
						temp2 += 0.5f;
					val = (int)temp2;
				
					this.assign = val;
					this.Row = i;
					MAFDialog.Invoke(new EventHandler(setvalue));
				}
				if(q.hasReadCapability(CAP_NEWDATA))
					MAFDialog.Invoke(new EventHandler(SetSelectedValues));
				for(int i = 0; i < 17; i++)
				{
					int temp = sdvalues[i];
					float temp2 = temp / 128.0f * 100.0f;
					if(temp2 < 0.0f)
						temp2 -= 0.5f;
					else
						temp2 += 0.5f;
					int val = (int)temp2;
				
					// SD rows follow the nine MAF rows with an offset of 100, so a raw 0 is shown
					// as 100.
					this.Row = i+9;
					this.assign = val+100;
					MAFDialog.Invoke(new EventHandler(setvalue));
				
				}
				MAFDialog.Invoke(new EventHandler(setValues));
			}
			else
			{
				MessageBox.Show("ECU version mismatch.  Please upgrade logger software.","FAILED");
				return false;
			}
			return true;
		}

		public void SetSelectedValues(object o,System.EventArgs e)
		{
			MAFDialog.setMAFSelect(values[MAFVOLTAGE_INDEX]);
		}

		public override void doUIupdate()
		{
			ECU q = Environment.getECU();
			if(q.hasReadCapability(CAP_MAFTABLE) || 
				q.hasReadCapability(CAP_NEWDATA))
			{
				for(int i = 0; i < 9; i++)
				{
					Row = i;
					MAFDialog.Invoke(new EventHandler(getvalue));
					int temp = assign;
					// This is the inverse scaling: for example, a cell value of 50 becomes 64.5
					// and then 64.
					float temp2 = temp / 100.0f * 128.0f;
					if(temp2 < 0.0f)
						temp2 -= 0.5f;
					else
						temp2 += 0.5f;
					values[i] = (int)temp2;
					
				}
				if(q.hasReadCapability(CAP_NEWDATA))
					values[MAFVOLTAGE_INDEX] = MAFDialog.getMAFSelect();
				for(int i = 0; i < 17; i++)
				{
					Row = i+9;
					MAFDialog.Invoke(new EventHandler(getvalue));
					// Removes the +100 offset added in doGet, so 150 becomes 50 and then 64.
					int temp = assign-100;
					float temp2 = temp / 100.0f * 128.0f;
					if(temp2 < 0.0f)
						temp2 -= 0.5f;
					else
						temp2 += 0.5f;
					sdvalues[i] = (int)temp2;
					
				}
				// For example, a clamp of 800 gives 32.5, then 32, then 32 after masking; the mask
				// clears bits 0 and 7 so the flags below can be ORed in.
				sdvalues[MAFCONFIG_INDEX] = ((int)(MAFDialog.getMAFClamp()/1600.0f*64.0f+0.5f)) & 0x7E;
				if(MAFDialog.SDEnable == true)
					sdvalues[MAFCONFIG_INDEX] |= 0x80;
				if(MAFDialog.MAPEnable == true)
					sdvalues[MAFCONFIG_INDEX] |= 0x01;
			}
		}

		public override void pushData()
		{
			try
			{
				// Any exception is stored, cleanuprun is called and gotevent is set, which ends
				// the Looping wait.
				Environment.getECU().setMAFCompTable(values);
				Environment.getECU().setSDTable(sdvalues);
			}
			catch(Exception e)
			{
				failureException = e;
				cleanuprun();
				gotevent = true;
			}
		}


		#endregion
		

		public void handleok()
		{
			// The dialog values must be converted back into the arrays before pushData sends them.
			doUIupdate();
			pushData();
			gotevent = true;

		}

		public void closeDiag(object o,System.EventArgs e)
		{
			gotevent = true;
		}
		//Method
		public void handlecancel()
		{
			gotevent = true;
		}

		public void Attachall(object o,System.EventArgs e)
		{
			this.MAFDialog.Text = "MAF Dialog";
			
			this.MAFDialog.Enabled = true;

			this.MAFDialog.Attachok(eventok);
			this.MAFDialog.Attachcancel(eventcancel);
		}
		//Method
		public void Removeall(object o,System.EventArgs e)
		{
			this.MAFDialog.Remcancel(eventcancel);
			this.MAFDialog.Remok(eventok);
		}

		public void setvalue(object o,System.EventArgs e)
		{
			MAFDialog.SetValue(Row,assign);
		}

		public void setCapability(object o,System.EventArgs e)
		{
			MAFDialog.setCapability();
		}

		public void getvalue(object o,System.EventArgs e)
		{
			assign = MAFDialog.GetValue(Row);
		}

		public void setValues(object o,System.EventArgs e)
		{
			MAFDialog.MAPEnable = (sdvalues[MAFCONFIG_INDEX] & 0x01) == 0x01;
			MAFDialog.SDEnable =  ((sdvalues[MAFCONFIG_INDEX] & 0x80) == 0x80);
			// This reverses the packing: masked bits of 32 give 32 × 1600 / 64 = 800.
			MAFDialog.setMAFClamp((int)((sdvalues[MAFCONFIG_INDEX] & 0x7E)*1600.0f/64.0f));
		}

		public override void Looping()
		{
			MAFDialog.Invoke(new EventHandler(Attachall));
			while(!gotevent)
			{
				Thread.Sleep(300);
			}
			MAFDialog.Invoke(new EventHandler(Removeall));
		}
	}
}
