/*
 * Runs the miscellaneous-settings exchange with the ECU behind a Misc dialog. getData reads the
 * fan-control bits, the misc tools array and, when an N2O capability is reported, the N2O table
 * into fields. doGet copies those bits into the dialog on the UI thread through Invoke, and
 * Looping attaches the OK and Cancel delegates and waits until one fires. OK folds the dialog
 * state back into the same fields with setBits, and pushData writes them to the ECU. The doGet
 * setters read the fields that getData fills, so getData has to run first.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using drarono.data;
using drarono.ecucomm;
using drarono.gui;
using System.Windows.Forms;

namespace drarono 
{
	public class MiscCommandThread : CommandThread 
	{
	    //updates from UI
		internal gotokbtn eventok;
		internal gotcancel eventcancel;

		/// <summary>
		/// Index 0 holds the pump, solenoid and EGR bits and index 2 the injector mask, which is
		/// used only with the V2 capability; pushData writes the whole array back.
		/// </summary>
		private int[] miscTools;
		/// <summary>
		/// The bits used here are 0x3 fans, 0x80 invert CAS, 0x20 base timing, 0x10 diag pin, 0x8
		/// IAT baro and 0x1 invert clutch.
		/// </summary>
		private int miscBits;
		/// <summary>
		/// Stays null unless getData saw an N2O capability; only bit 0x40 of entry 5 (FPS) is
		/// edited, and pushData skips the table while it is null.
		/// </summary>
		private int[] n2oTable;
		internal Misc miscDialog;

		/// <summary>
		/// The two delegates are made once here, so the same instances can be removed again by
		/// Remok and Remcancel at the end of Looping.
		/// </summary>
		public MiscCommandThread()
		{
		  miscDialog = new Misc();
		  parentFrame = miscDialog;
		  eventok  = new gotokbtn(handleok);
		  eventcancel = new gotcancel(handlecancel);
		}
		  
		public override bool getData()
		{
		  ECU ecu = drarono.data.Environment.getECU();
		  //get data for run
		  miscBits = ecu.getFanControlBits();
		  miscTools = ecu.getMiscTools();

		  // SetFPS and the FPS write in doUIupdate use this same capability test, so they read
		  // entry 5 only under the same test that loads the table.
		  if ( ecu.hasReadCapability(ECU.N2O_V2_CAPABILITY_MASK | ECU.N2O_V1_CAPABILITY_MASK) )
            n2oTable = ecu.getN2OTable();

		 return true;
		}
		
		/// <summary>
		/// Returns false after showing a message box when the ECU reports neither misc-tools
		/// capability, or none of the misc-bits or fan capabilities; the setters after the failing
		/// test are then skipped.
		/// </summary>
		public override bool doGet() {
			if ( miscDialog == null ) {
			    miscDialog = new Misc();
				parentFrame = miscDialog;
				parentFrame = miscDialog;
			}  
		  
			ECU ecu = drarono.data.Environment.getECU();
		    //Delete all the items base on capability
			miscDialog.Invoke(new System.EventHandler(Capability));
   
			// A V1-only ECU still gets its fuel and EGR bits shown; the injector mask needs V2.
			if ( ecu.hasReadCapability(ECU.MISC_TOOLS_V2_CAPABILITY_MASK | ECU.MISC_TOOLS_V1_CAPABILITY_MASK) ){
			  miscDialog.Invoke(new System.EventHandler(SetFuelEGR));
			  if (ecu.hasReadCapability(ECU.MISC_TOOLS_V2_CAPABILITY_MASK)) 
			     miscDialog.Invoke(new System.EventHandler(SetInje));
			}
			else
			{
			   System.Windows.Forms.MessageBox.Show("ECU version mismatch.  Please upgrade logger software.","FAILED");
		       return false;
			}   
			

			// SetFPS runs only inside this branch, so an ECU with N2O but none of these three
			// capabilities ends at the mismatch message.
			if (ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK | ECU.MISC_BITS_V1_CAPABILITY_MASK | ECU.FAN_CONTROL_V1_CAPABILITY_MASK)) 
			{
			  if( ecu.hasReadCapability(ECU.MISC_BITS_V1_CAPABILITY_MASK | ECU.FAN_CONTROL_V1_CAPABILITY_MASK) )
			  {
			    miscDialog.Invoke(new System.EventHandler(SetFansCas));
			  }
			  if( ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK | ECU.MISC_BITS_V1_CAPABILITY_MASK) )
			  {
			    miscDialog.Invoke(new System.EventHandler(SetTime));
			  }

			  if( ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK) )
			  {
				miscDialog.Invoke(new System.EventHandler(SetInvertCLutch));
			  }
			  if( ecu.hasReadCapability(ECU.N2O_V2_CAPABILITY_MASK | ECU.N2O_V1_CAPABILITY_MASK) )
			  {
				miscDialog.Invoke(new System.EventHandler(SetFPS));
			  }

			} 
			else
			{
			   System.Windows.Forms.MessageBox.Show("ECU version mismatch.  Please upgrade logger software.","FAILED");
		       return false;
			}
                     

			return true;
		 }
		
		/// <summary>
		/// Uses the same capability tests as doGet, so only bits the dialog was given are
		/// overwritten; setBits leaves every other bit of each word as it was.
		/// </summary>
		public override void doUIupdate() {
			ECU ecu = drarono.data.Environment.getECU();
			if ( ecu.hasReadCapability(ECU.MISC_TOOLS_V2_CAPABILITY_MASK | ECU.MISC_TOOLS_V1_CAPABILITY_MASK) ){
			  miscTools[0] = setBits(miscTools[0], ECU.FUEL_PUMP_MISC_MASK, miscDialog.getFuelPump());
			  miscTools[0] = setBits(miscTools[0], ECU.EVAP_SOLENOID_MISC_MASK, miscDialog.getEvap());
			  miscTools[0] = setBits(miscTools[0], 0x10, miscDialog.getEGR());
			  miscTools[0] = setBits(miscTools[0], ECU.FPR_SOLENOID_MISC_MASK, miscDialog.getFPR());
			  miscTools[0] = setBits(miscTools[0], ECU.WG_SOLENOID_MISC_MASK, miscDialog.getBCS());
			  if (ecu.hasReadCapability(ECU.MISC_TOOLS_V2_CAPABILITY_MASK))
			    miscTools[2] = miscDialog.getInjMask();
			}
			if( ecu.hasReadCapability(ECU.MISC_BITS_V1_CAPABILITY_MASK | ECU.FAN_CONTROL_V1_CAPABILITY_MASK) )
			{
			  // Reading shows fans on if either of the two bits is set; writing true sets both.
			  // For example, 0x01 is shown as on and saved as 0x03, while false clears both bits.
			  miscBits = setBits(miscBits, 0x3, miscDialog.getFans());
			  miscBits = setBits(miscBits, 0x80, miscDialog.getInvertCAS());
			}
			if( ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK | ECU.MISC_BITS_V1_CAPABILITY_MASK) )
			{
			  miscBits = setBits(miscBits, 0x20, miscDialog.getBaseTiming());
			  miscBits = setBits(miscBits, 0x10, miscDialog.getDiagPin());
			  miscBits = setBits(miscBits, 0x8, miscDialog.getIATBaro());
			}
			// Runs after the fan write, whose 0x3 mask also covers bit 0x1, so when both branches
			// apply, the clutch setting is what bit 0x1 ends with.
			if( ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK) )
			  miscBits = setBits(miscBits, 0x1, miscDialog.getInvertClutch());
			if( ecu.hasReadCapability(ECU.N2O_V2_CAPABILITY_MASK | ECU.N2O_V1_CAPABILITY_MASK) )
			  n2oTable[5] = setBits(n2oTable[5], 0x40, miscDialog.getFPS());
		}

		/// <summary>
		/// Sets or clears the mask bits and keeps the rest. For example, value 0x25 with mask 0x20
		/// and on=false gives 0x05, and mask 0x10 with on=true gives 0x35.
		/// </summary>
		internal static int setBits(int value, int mask, bool on)
		{
			return on ? (value | mask) : (value & ~mask);
		}
		
		/// <summary>
		/// A failure is not rethrown: the exception is kept in failureException and cleanuprun is
		/// called.
		/// </summary>
		public override void pushData()
		{
			try
			{
			  ECU ecu = drarono.data.Environment.getECU();
			  ecu.setMiscTools(miscTools);
			  ecu.setFanControlBits(miscBits);
			  if ( n2oTable != null )
			    ecu.setN2OTable(n2oTable);
			}
			catch (System.Exception ex)
			{
			  failureException = ex;
			  cleanuprun();
			}
		}

		/// <summary>
		/// Dialog values are read into the fields first, then the dialog is disabled and retitled
		/// through Invoke, then the write runs. gotevent is set last, even when pushData failed,
		/// and this ends the wait in Looping.
		/// </summary>
		public void handleok()
		{
		  doUIupdate();
		  miscDialog.Invoke(new System.EventHandler(UpdateText));
		  pushData();
		  gotevent = true;
		}

		public void handlecancel()
		{
		  gotevent = true;
		}

         /// <summary>
         /// Blocks the calling thread, checking gotevent every 300 ms; only handleok and
         /// handlecancel set it.
         /// </summary>
         public override void Looping()
		{
 		  miscDialog.Invoke(new System.EventHandler(Attachall));
		  while( !gotevent )
	      {
			System.Threading.Thread.Sleep(300);
		  }
		  miscDialog.Remok(eventok);
		  miscDialog.Remcancel(eventcancel);
		  return;
		}
		//update menu
		private void Capability(object o, System.EventArgs e) 
		{
			miscDialog.setCapability();
		}
		private void SetFuelEGR(object o, System.EventArgs e) 
		{
		    miscDialog.setFuelPump((miscTools[0] & ECU.FUEL_PUMP_MISC_MASK)!= 0);
		    miscDialog.setEvap((miscTools[0] & ECU.EVAP_SOLENOID_MISC_MASK)!= 0);
		    miscDialog.setEGR((miscTools[0] & 0x10)!= 0);
		    miscDialog.setFPR((miscTools[0] & ECU.FPR_SOLENOID_MISC_MASK)!= 0);
		    miscDialog.setBCS((miscTools[0] & ECU.WG_SOLENOID_MISC_MASK)!= 0);
		}

		private void SetInje(object o, System.EventArgs e) 
		{
		  miscDialog.setInjMask(miscTools[2]);
		}

		private void Attachall(object o, System.EventArgs e) 
		{
		  miscDialog.Text = "Miscellaneous";
		  miscDialog.Enabled = true;
		  miscDialog.Attachok(eventok);
		  miscDialog.Attachcancel(eventcancel);

		}
		private void UpdateText(object o, System.EventArgs e) 
		{
		  miscDialog.Enabled = false;
		  miscDialog.Text = "Writing.....";
		}
		private void CloseDialog(object o, System.EventArgs e) 
		{
			miscDialog.Close();
		}
		private void SetFansCas(object o, System.EventArgs e) 
		{
		  miscDialog.setFans((miscBits & 0x3)!= 0);
		  miscDialog.setInvertCAS((miscBits & 0x80)!= 0);

		}
		private void SetTime(object o, System.EventArgs e) 
		{
		  miscDialog.setBaseTiming((miscBits & 0x20)!= 0);
		  miscDialog.setDiagPin((miscBits & 0x10)!= 0);
		  miscDialog.setIATBaro((miscBits & 0x8)!= 0);
		}

		private void SetInvertCLutch(object o, System.EventArgs e) 
		{
		  miscDialog.setInvertClutch((miscBits & 0x1)!= 0);
		}

		private void SetFPS(object o, System.EventArgs e) 
		{
		  miscDialog.setFPS((n2oTable[5] & 0x40)!= 0);
		}
    }
}
