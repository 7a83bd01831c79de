/*
 * Runs the main window of an ECU datalogging tool: a menu bar plus a GraphPanel added to the form.
 * Startup loads saved properties, asks for an ECU type if none is stored, then builds the menus
 * and turns the graph on. Each top-level menu works out which of its items are enabled in its
 * Popup handler, from the ECU's streaming, online, cache and loaded-data state. Click handlers
 * either work with the Dataset and Calcset singletons through file dialogs on the UI thread, or
 * start a new worker thread for ECU traffic. Workers that need the window are given it as
 * mainframe.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using System.Windows.Forms;

using System.Threading;
using System.IO;

using drarono.gui;
using drarono.data;
using drarono.ecucomm;

using Environment = drarono.data.Environment;

namespace drarono
{
	public class Form1 : System.Windows.Forms.Form
	{	
		#region Private fields declaration
		/// <summary>
		/// Only the constructor uses this field, and only when no ECU ID has been stored yet.
		/// </summary>
		private SelectECU selectecu;
		private System.Windows.Forms.MenuItem ScaleItem;
		/// <summary>
		/// The graph panel is created in the constructor rather than in InitializeComponent.
		/// Graph_Click, Blank_Click, Export_Click and ScaleItem_Click all depend on it.
		/// </summary>
		private drarono.gui.GraphPanel grph;
		#endregion

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem File;
		private System.Windows.Forms.MenuItem Open;
		private System.Windows.Forms.MenuItem Export;
		private System.Windows.Forms.MenuItem Save;
		private System.Windows.Forms.MenuItem Save_as;
		private System.Windows.Forms.MenuItem Close;
		private System.Windows.Forms.MenuItem Exit;
		private System.Windows.Forms.MenuItem Display;
		private System.Windows.Forms.MenuItem ECUItem;
		private System.Windows.Forms.MenuItem Load_save;
		private System.Windows.Forms.MenuItem Stream;
		private System.Windows.Forms.MenuItem Options;
		private System.Windows.Forms.MenuItem ecu_online;
		private System.Windows.Forms.MenuItem timing;
		private System.Windows.Forms.MenuItem Fuel;
		private System.Windows.Forms.MenuItem Airflow;
		private System.Windows.Forms.MenuItem RPMS;
		private System.Windows.Forms.MenuItem tps;
		private System.Windows.Forms.MenuItem Antilag;
		private System.Windows.Forms.MenuItem knock;
		private System.Windows.Forms.MenuItem Nitrous;
		private System.Windows.Forms.MenuItem Dash;
		private System.Windows.Forms.MenuItem Misc;
		private System.Windows.Forms.MenuItem DTC;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem ECU_type;
		private System.Windows.Forms.MenuItem earlymodel;
		private System.Windows.Forms.MenuItem latemodel;
		private System.Windows.Forms.MenuItem menuItem37;
		private System.Windows.Forms.MenuItem Graph;
		private System.Windows.Forms.MenuItem Blank;
        private System.Windows.Forms.MenuItem menuItem40;
		private System.Windows.Forms.MenuItem Values;
		private System.Windows.Forms.MenuItem Load_from_disk;
		private System.Windows.Forms.MenuItem Save_to_disk;
		private System.Windows.Forms.MenuItem clear_loaded_config;
		private System.Windows.Forms.MenuItem Load_from_ecu;
		private System.Windows.Forms.MenuItem Save_to_Ecu;
        private System.Windows.Forms.MenuItem Stream_on;
		private System.Windows.Forms.MenuItem Capture;
		private System.Windows.Forms.MenuItem captured_values;
		/// <summary>
		/// Created on the first Stream click and kept afterwards, so every later Stream On or
		/// Stream Off click reuses the same object.
		/// </summary>
		private StreamCommandThread streamcommandthread;

		/// <summary>
		/// Each Load/Save ECU click replaces these references. They point only to the most recently
		/// started worker.
		/// </summary>
		LoadAllThread loadallthread = null;
		PushAllThread pushallthread = null;

		/// <summary>
		/// The ECU-selection dialog runs before InitializeComponent, so it appears before the main
		/// form has any menus. Cancelling it leaves the form disabled but still shown.
		/// </summary>
		public Form1()
		{
			// Both property sets are loaded first, because the hasSelectedECUID check below reads
			// what loadProps restored.
			Environment.loadProps();
			CalcProps.loadUserProps();
			if (!Environment.hasSelectedECUID())
			{
				selectecu = new SelectECU();
				if (selectecu.ShowDialog() == DialogResult.OK)
				{
					selectecu.Close();
					selectecu.Dispose();
					Enabled = true;
				}
				else
				{
					Enabled = false;
				}
			}
			// The form is built only after the dialog has closed. Graph and Blank are then checked
			// to match the panel that is about to be turned on.
			InitializeComponent();
			grph = new GraphPanel();
			Controls.Add(grph);
			this.Graph.Checked = true;
			Blank.Checked = false;
			CreateHandle();	// the graph panel invokes on it as it turns on
			grph.turnOn();
			grph.Show();
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// The entry point. The message loop runs until Exit_Click calls Application.Exit.
		/// </summary>
		static void Main()
		{			
			Application.Run(new Form1());
		}

		

		/// <summary>
		/// The starting folder comes from Environment. Once Dataset has loaded the chosen file,
		/// graph_enable lets the panel draw it.
		/// </summary>
		private void Open_Click(object sender, System.EventArgs e) 
		{
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "(Datalogger files (*.dat)| *.dat";
            ofd.InitialDirectory = Environment.getLastLoadDirectory();
			if (ofd.ShowDialog() == DialogResult.OK )
			{
				string name = ofd.FileName;
				// This returns early if the dialog gave back an empty name, even after OK.
				if (name == string.Empty) return;
				Dataset.getInstance().load(name);				
				grph.graph_enable();
			}
		}

		/// <summary>
		/// The ECU read thread, if one exists, is aborted before the application exits, so it
		/// cannot keep running past shutdown.
		/// </summary>
		private void Exit_Click(object sender, System.EventArgs e)
		{
			if (ECU.readthread!=null)
				ECU.readthread.Abort();
			Application.Exit();
		}

		/// <summary>
		/// Clears the dataset and forces a garbage collection, so a large log's memory is freed
		/// right away.
		/// </summary>
		private void Close_Click(object sender, System.EventArgs e)
		{
			Dataset.getInstance().reset();
			GC.Collect();
		}

		/// <summary>
		/// The dialog starts in its default folder here, unlike Open, which starts in the last load
		/// directory.
		/// </summary>
		private void Save_as_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "(Datalogger files (*.dat)| *.dat";
			if (sfd.ShowDialog() == DialogResult.OK )
			{
				string name = sfd.FileName;
				if (name == string.Empty) return;
				Dataset.getInstance().saveAs(name);				
			}		
		}

		/// <summary>
		/// Writes a CSV file with one header row and one row per non-MARK datablock. Only the
		/// columns the graph panel currently shows are included.
		/// </summary>
		private void Export_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "Comma Separated Value files (*.csv)| *.csv";
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				string name = sfd.FileName;
				if(name == string.Empty) return;
				DisplayDesc[] descs = Calcset.getInstance().getDisplayDescs();
				ArrayList datablocks = Calcset.getInstance().getDatablocks();
				StreamWriter sw = new StreamWriter(sfd.FileName, false);
				StringBuilder sb = new StringBuilder();
				sb.Append("Timestamp (us)");
				// The header and the data rows use the same isDescDisplayed filter, so the columns
				// line up. For example, with three descs and desc 1 hidden, the header is
				// Timestamp, desc 0, desc 2.
				for(int i = 0; i < descs.Length; ++i)
				{
					if(!grph.isDescDisplayed(i)) continue;
					sb.Append(',');
					sb.Append(descs[i].getName());
					sb.Append(" (");
					sb.Append(descs[i].getUnits());
					sb.Append(')');
				}
				sw.WriteLine(sb.ToString());

				for(int i = 0; i < datablocks.Count; ++i)
				{
					Datablock d = (Datablock)datablocks[i];
					// MARK blocks hold no sample row and are left out of the export.
					if(d.getType() == Datablock.MARK) continue;
					float[] values = d.getValues();
					sb.Length = 0;
					// values[0] is the timestamp, and desc j reads values[j+1]. In the example
					// above, a row is values[0], values[1], values[3].
					sb.Append(Formatter.format(values[0], 0));
					for(int j = 0; j < descs.Length; ++j)
					{
						if(!grph.isDescDisplayed(j)) continue;
						sb.Append(',');
						sb.Append(descs[j].getDisplayString(values[j+1]));
					}
					sw.WriteLine(sb.ToString());
				}
				
				sw.Close();
			}
		}

		/// <summary>
		/// Opens Options without a modal wait, so the main window stays usable while it is open.
		/// </summary>
		private void Options_Click(object sender, System.EventArgs e)
		{
			Options opt = new Options();
			opt.Show();
		}

		#region ECU Commands
		/// <summary>
		/// This handler and the ones below follow one pattern. Each click starts a new thread for
		/// its command object, and nothing waits for it or keeps a reference to it, so repeated
		/// clicks can run workers at the same time.
		/// </summary>
		private void DTC_Click(object sender, System.EventArgs e)
		{
			DTCCommnadThread dtccommandthread = new DTCCommnadThread();
			Thread t = new Thread(new ThreadStart(dtccommandthread.Run));
			t.Start();
		}
	
		private void Misc_Click(object sender, System.EventArgs e)
		{
			MiscCommandThread misccommandthread = new MiscCommandThread();
			Thread t = new Thread(new ThreadStart(misccommandthread.Run));
			t.Start();		
		}

		private void Dash_Click(object sender, System.EventArgs e)
		{
			DashCommandThread dashcommandthread = new DashCommandThread();
			Thread t = new Thread(new ThreadStart(dashcommandthread.Run));
			t.Start();
		}

		private void Nitrous_Click(object sender, System.EventArgs e)
		{
			N2oCommandThread n2ocommandthread = new N2oCommandThread();
			Thread t = new Thread(new ThreadStart(n2ocommandthread.Run));
			t.Start();
		}

		private void knock_Click(object sender, System.EventArgs e)
		{		
			KnockCommandThread knkcommandthread = new KnockCommandThread();
			Thread t = new Thread(new ThreadStart(knkcommandthread.Run));
			t.Start();
		}

		private void Antilag_Click(object sender, System.EventArgs e)
		{
			ALSCommandThread alscommandthread = new ALSCommandThread();
			Thread t = new Thread(new ThreadStart(alscommandthread.Run));
			t.Start();
		}

		private void tps_Click(object sender, System.EventArgs e)
		{
			TPSCommandThread tpscommandthread = new TPSCommandThread();
			Thread t = new Thread(new ThreadStart(tpscommandthread.Run));
			t.Start();
		}

		private void RPMS_Click(object sender, System.EventArgs e)
		{
			RPMSCommandThread rpmscommandthread = new RPMSCommandThread();
			Thread t = new Thread(new ThreadStart(rpmscommandthread.Run));
			t.Start();
		}

		private void Airflow_Click(object sender, System.EventArgs e)
		{
			MAFCommandThread mafcommandthread = new MAFCommandThread();
			Thread t = new Thread(new ThreadStart(mafcommandthread.Run));
			t.Start();
		}

		private void Fuel_Click(object sender, System.EventArgs e)
		{
			FuelCommandThread fcommandthread = new FuelCommandThread();
			Thread t = new Thread(new ThreadStart(fcommandthread.Run));
			t.Start();
		}

		private void timing_Click(object sender, System.EventArgs e)
		{
			TimingCommandThread timingcommandthread = new TimingCommandThread();
			Thread t = new Thread(new ThreadStart(timingcommandthread.Run));
			t.Start();
		}

		/// <summary>
		/// The worker gets the menu text, "Online" or "Offline" as set by ECU_Click, to know which
		/// way to switch. It also gets this form.
		/// </summary>
		private void ecu_online_Click(object sender, System.EventArgs e)
		{
			DoOnlineThread ecuonlinethread = new DoOnlineThread();
			ecuonlinethread.text = ecu_online.Text;
			ecuonlinethread.mainframe = this;
			Thread t = new Thread(new ThreadStart(ecuonlinethread.Run));
			t.Start();
		}
		#endregion
		#region Stream Command
		/// <summary>
		/// The shared worker's input is the current item text. Stream_Click sets that text to
		/// "Stream On" or "Stream Off" each time the Stream menu opens, which overwrites the
		/// designer's "Stream ON".
		/// </summary>
		private void Stream_on_Click(object sender, System.EventArgs e)
		{	
			if(streamcommandthread == null)
			{
				streamcommandthread = new StreamCommandThread();
			}
			streamcommandthread.input = Stream_on.Text;
			streamcommandthread.mainframe = this;
			Thread t = new Thread(new ThreadStart(streamcommandthread.Run));
			t.Start();
		}

		/// <summary>
		/// Which branch runs depends on the text Stream_Click set when the menu opened: "Capture"
		/// when not streaming, "Capture Stop" when streaming. If the text is anything else, the
		/// click does nothing.
		/// </summary>
		private void Capture_Click(object sender, System.EventArgs e)
		{
			if (Capture.Text == "Capture")
			{
				CaptureThread ct = new CaptureThread();
				ct.mainframe=this;
				Thread t = new Thread(new ThreadStart(ct.Run));
				t.Start();
				Capture.Text="Stop";
				Update();
			}
			else if (Capture.Text == "Capture Stop")
			{
				doStopThread dt = new doStopThread();
				Thread t = new Thread(new ThreadStart(dt.Run));
				dt.mainframe = this;
				t.Start();
				Capture.Text="Capture Stop";
				Update();
			}
		}
		private void captured_values_Click(object sender, System.EventArgs e)
		{		
			ECUCapturedValuesCommandThread capvaluescommandthread = new ECUCapturedValuesCommandThread();
			Thread t = new Thread(new ThreadStart(capvaluescommandthread.Run));
			t.Start();
		}
		#endregion 
		#region Dispay Values
		private void Values_Click(object sender, System.EventArgs e)
		{
			ValuesCommndThread valuecommandthread = new ValuesCommndThread();
			Thread t = new Thread(new ThreadStart(valuecommandthread.Run));
			t.Start();
		}

		#endregion
		#region Pop Up menu's ..behaviors
		/// <summary>
		/// Runs each time the File menu pops up. Streaming disables every item except Exit.
		/// Otherwise, Export, Save As and Close need loaded data, and Save also needs a filename
		/// from the Dataset.
		/// </summary>
		private void File_Click(object sender, System.EventArgs e)
		{
			bool isStreaming = Environment.getECU().isStreaming();
			bool _hasData = Dataset.getInstance().hasData();
			Open.Enabled = ! isStreaming;
			Export.Enabled = isStreaming ? false : _hasData;					
			Save.Enabled = !isStreaming && _hasData && Dataset.getInstance().getFilename() != null;
			Save_as.Enabled = isStreaming ? false : _hasData;			
			Close.Enabled = isStreaming ? false : _hasData;
		}

		private void Edit_Click(object sender, System.EventArgs e)
		{
			bool isStreaming = Environment.getECU().isStreaming();
			this.Options.Enabled = !isStreaming;
		}

		/// <summary>
		/// Values and Scale are turned off while streaming. Graph and Blank stay available.
		/// </summary>
		private void Display_Click(object sender, System.EventArgs e)
		{
			bool isStreaming = Environment.getECU().isStreaming();
			Values.Enabled = ! isStreaming;
			ScaleItem.Enabled = ! isStreaming;
		}

		/// <summary>
		/// While streaming, only the online toggle is offered, labelled "Offline", and every ECU
		/// command is disabled. Otherwise all commands are enabled, and the toggle's label follows
		/// isOnline.
		/// </summary>
		private void ECU_Click(object sender, System.EventArgs e)
        {
			ECU ecu = Environment.getECU();
			if ( ecu.isStreaming() )
			{
				ecu_online.Text = "Offline";
				ecu_online.Enabled = true;
				timing.Enabled = false;
				this.Fuel.Enabled = false;
				Airflow.Enabled = false;
				this.RPMS.Enabled = false;
				tps.Enabled = false;
				this.Antilag.Enabled = false;
				knock.Enabled = false;
				this.Nitrous.Enabled = false;
				this.Dash.Enabled = false;
				this.Misc.Enabled = false;
				this.DTC.Enabled = false;
            } // END if isStreaming
            else
            {   // IF NOT STREAMING
				bool isOnline = ecu.isOnline();
				if(! isOnline)
				{
					ecu_online.Text = "Online";
					ecu_online.Enabled = true;
				}
				else
				{
					ecu_online.Text = "Offline";
					ecu_online.Enabled = true;
				}
				timing.Enabled = true;
				this.Fuel.Enabled = true;
				Airflow.Enabled = true;
				this.RPMS.Enabled = true;
				tps.Enabled = true;
				this.Antilag.Enabled = true;
				knock.Enabled = true;
				this.Nitrous.Enabled = true;
				this.Dash.Enabled = true;
				this.Misc.Enabled = true;
				this.DTC.Enabled = true;

				// The selected ID is tested against the 2G mask with a bitwise AND. Any shared bit
				// ticks 2G, and no shared bit ticks 1G, so the ticks reflect the stored ID rather
				// than the last click.
				if((Environment.getSelectedECUID() & ECUMap.ALL_2G_ECU_IDS) != 0) 
				{
					latemodel.Checked = true;
					earlymodel.Checked = false;
				}
				else
				{
					earlymodel.Checked = true;
					latemodel.Checked = false;
				}
			} // END if isStreaming, else
		} // END ECU_Click

		/// <summary>
		/// Sets the item labels that Stream_on_Click and Capture_Click read later. Captured Values
		/// is disabled only while streaming.
		/// </summary>
		private void Stream_Click(object sender, System.EventArgs e)
		{ 
			ECU ecu = Environment.getECU();
			if(ecu.isStreaming())
			{
				Stream_on.Text="Stream Off";
				Stream_on.Enabled = true;
				Capture.Text = "Capture Stop";
				Capture.Enabled=true;
				captured_values.Enabled=false;
			}
			else
			{
				Stream_on.Text="Stream On";
				Stream_on.Enabled = true;			
				Capture.Text="Capture";
				Capture.Enabled = true;
				captured_values.Enabled = true;
			}
		}
		
		

		/// <summary>
		/// While streaming, every load and save item is disabled. Otherwise, Save To Disk needs
		/// cached ECU data, while Clear and Save To ECU need loaded data.
		/// </summary>
		private void Load_save_Click(object sender, System.EventArgs e)
		{
			ECU ecu = Environment.getECU();
			bool hasCache = ecu.hasCacheData();
			bool loadedData = ecu.isLoadedData();
			if(ecu.isStreaming())
			{
				Load_from_disk.Enabled = false;
				Save_to_disk.Enabled = false;
				clear_loaded_config.Enabled = false;
				Load_from_ecu.Enabled = false;
				Save_to_Ecu.Enabled = false;
			}
			else
			{
				Load_from_disk.Enabled = true;
				Save_to_disk.Enabled = hasCache;
				clear_loaded_config.Enabled = loadedData;
				Load_from_ecu.Enabled = true;
				Save_to_Ecu.Enabled = loadedData;
			}
		}
		#endregion

		/// <summary>
		/// The type can change only while offline. The stored ID becomes the whole 2G mask, so the
		/// next ECU_Click test ticks 2G again.
		/// </summary>
		private void latemodel_Click(object sender, System.EventArgs e)
		{	
			if (Environment.getECU().isOnline())
			{
				MessageBox.Show(" Please go offline first ( ECU --> Offline)");
			}
			else
			{
				latemodel.Checked = true;
				earlymodel.Checked = false;
				Environment.setSelectedECUID(ECUMap.ALL_2G_ECU_IDS);
			}
		}

		/// <summary>
		/// Same rule as latemodel_Click, but it stores the 1G mask.
		/// </summary>
		private void earlymodel_Click(object sender, System.EventArgs e)
		{
			if (Environment.getECU().isOnline())
			{
				MessageBox.Show(" Please go offline first ( ECU --> Offline)");					
			}
			else
			{
				latemodel.Checked = false;
				earlymodel.Checked = true;
				Environment.setSelectedECUID(ECUMap.ALL_1G_ECU_IDS);
			}
		}
		/// <summary>
		/// While the ECU is online, this shows a warning and disables both type items. Otherwise it
		/// enables them again.
		/// </summary>
		private void ECU_type_Click(object sender, System.EventArgs e)
		{
			if (Environment.getECU().isOnline())
			{
				MessageBox.Show(" Please go offline first ( ECU --> Offline)");
				latemodel.Enabled = false;
				earlymodel.Enabled = false;
			}
			else
			{
				latemodel.Enabled = true;
				earlymodel.Enabled = true;
			}
		}

		/// <summary>
		/// Saves to the Dataset's current filename. File_Click enables this item only when that
		/// filename is not null.
		/// </summary>
		private void Save_Click(object sender, System.EventArgs e)
		{        
			Dataset.getInstance().save();
		}

		/// <summary>
		/// The ECU object loads the chosen config file itself. The popup for this menu later reads
		/// its loaded-data state.
		/// </summary>
		private void Load_from_disk_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "ECU config files (*.ecu) | *.ecu";

            if (ofd.ShowDialog() == DialogResult.OK) 
			{ 
				string name = ofd.FileName;
				if (name == string.Empty) return;
                Environment.getECU().load(name);
			}
		}

		private void Save_to_disk_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "ECU config files (*.ecu) | *.ecu";
            if (sfd.ShowDialog() == DialogResult.OK) 
			{ 
				string name = sfd.FileName;
				if (name == string.Empty) return;
                Environment.getECU().saveAs(name);
			}
		}

		private void clear_loaded_config_Click(object sender, System.EventArgs e)
		{
			Environment.getECU().resetLoadedData();
		}

		/// <summary>
		/// The worker gets this form as mainframe before the thread starts, so the value is set
		/// before Run begins.
		/// </summary>
		private void Load_from_ecu_Click(object sender, System.EventArgs e)
		{
			loadallthread = new LoadAllThread();
			loadallthread.mainframe = this;
			Thread t = new Thread(new ThreadStart(loadallthread.Run));
			t.Start();
		}

		/// <summary>
		/// Pushes the loaded configuration to the ECU on a worker thread. Load_save_Click enables
		/// this item only when loaded data exists.
		/// </summary>
		private void Save_to_Ecu_Click(object sender, System.EventArgs e)
		{
			pushallthread = new PushAllThread();
			pushallthread.mainframe = this;
			Thread t = new Thread(new ThreadStart(pushallthread.Run));
			t.Start();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.File = new System.Windows.Forms.MenuItem();
			this.Open = new System.Windows.Forms.MenuItem();
			this.Export = new System.Windows.Forms.MenuItem();
			this.Save = new System.Windows.Forms.MenuItem();
			this.Save_as = new System.Windows.Forms.MenuItem();
			this.Close = new System.Windows.Forms.MenuItem();
			this.Exit = new System.Windows.Forms.MenuItem();
			this.Display = new System.Windows.Forms.MenuItem();
			this.Options = new System.Windows.Forms.MenuItem();
			this.menuItem37 = new System.Windows.Forms.MenuItem();
			this.Graph = new System.Windows.Forms.MenuItem();
			this.Blank = new System.Windows.Forms.MenuItem();
			this.menuItem40 = new System.Windows.Forms.MenuItem();
			this.Values = new System.Windows.Forms.MenuItem();
			this.ScaleItem = new System.Windows.Forms.MenuItem();
			this.ECUItem = new System.Windows.Forms.MenuItem();
			this.ecu_online = new System.Windows.Forms.MenuItem();
			this.timing = new System.Windows.Forms.MenuItem();
			this.Fuel = new System.Windows.Forms.MenuItem();
			this.Airflow = new System.Windows.Forms.MenuItem();
			this.RPMS = new System.Windows.Forms.MenuItem();
			this.tps = new System.Windows.Forms.MenuItem();
			this.Antilag = new System.Windows.Forms.MenuItem();
			this.knock = new System.Windows.Forms.MenuItem();
			this.Nitrous = new System.Windows.Forms.MenuItem();
			this.Dash = new System.Windows.Forms.MenuItem();
			this.Misc = new System.Windows.Forms.MenuItem();
			this.DTC = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.ECU_type = new System.Windows.Forms.MenuItem();
			this.earlymodel = new System.Windows.Forms.MenuItem();
			this.latemodel = new System.Windows.Forms.MenuItem();
			this.Load_save = new System.Windows.Forms.MenuItem();
			this.Load_from_disk = new System.Windows.Forms.MenuItem();
			this.Save_to_disk = new System.Windows.Forms.MenuItem();
			this.clear_loaded_config = new System.Windows.Forms.MenuItem();
			this.Load_from_ecu = new System.Windows.Forms.MenuItem();
			this.Save_to_Ecu = new System.Windows.Forms.MenuItem();
			this.Stream = new System.Windows.Forms.MenuItem();
			this.Stream_on = new System.Windows.Forms.MenuItem();
			this.Capture = new System.Windows.Forms.MenuItem();
			this.captured_values = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.File);
			this.mainMenu1.MenuItems.Add(this.Display);
			this.mainMenu1.MenuItems.Add(this.ECUItem);
			this.mainMenu1.MenuItems.Add(this.Load_save);
			this.mainMenu1.MenuItems.Add(this.Stream);
			// 
			// File
			// 
			this.File.MenuItems.Add(this.Open);
			this.File.MenuItems.Add(this.Export);
			this.File.MenuItems.Add(this.Save);
			this.File.MenuItems.Add(this.Save_as);
			this.File.MenuItems.Add(this.Close);
			this.File.MenuItems.Add(this.Exit);
			this.File.Text = "File";
			this.File.Popup += new System.EventHandler(this.File_Click);
			// 
			// Open
			// 
			this.Open.Text = "Open";
			this.Open.Click += new System.EventHandler(this.Open_Click);
			// 
			// Export
			// 
			this.Export.Text = "Export";
			this.Export.Click += new System.EventHandler(this.Export_Click);
			// 
			// Save
			// 
			this.Save.Text = "Save";
			this.Save.Click += new System.EventHandler(this.Save_Click);
			// 
			// Save_as
			// 
			this.Save_as.Text = "Save As";
			this.Save_as.Click += new System.EventHandler(this.Save_as_Click);
			// 
			// Close
			// 
			this.Close.Text = "Close";
			this.Close.Click += new System.EventHandler(this.Close_Click);
			// 
			// Exit
			// 
			this.Exit.Text = "Exit";
			this.Exit.Click += new System.EventHandler(this.Exit_Click);
			// 
			// Display
			// 
			this.Display.MenuItems.Add(this.Options);
			this.Display.MenuItems.Add(this.menuItem37);
			this.Display.MenuItems.Add(this.Graph);
			this.Display.MenuItems.Add(this.Blank);
			this.Display.MenuItems.Add(this.menuItem40);
			this.Display.MenuItems.Add(this.Values);
			this.Display.MenuItems.Add(this.ScaleItem);
			this.Display.Text = "Display";
			this.Display.Popup += new System.EventHandler(this.Display_Click);			
			// 
			// Options
			// 
			this.Options.Text = "Options";
			this.Options.Click += new System.EventHandler(this.Options_Click);
			// 
			// menuItem37
			// 
			this.menuItem37.Text = "-";
			// 
			// Graph
			// 
			this.Graph.Text = "Graph";
			this.Graph.Click +=new EventHandler(Graph_Click);
			// 
			// Blank
			// 
			this.Blank.Text = "Blank";
			this.Blank.Click +=new EventHandler(Blank_Click);			
			// 
			// menuItem40
			// 
			this.menuItem40.Text = "-";
			// 
			// Values
			// 
			this.Values.Text = "Values";
			this.Values.Click += new System.EventHandler(this.Values_Click);
			// 
			// ScaleItem
			// 
			this.ScaleItem.Text = "Scale";
			this.ScaleItem.Click +=new System.EventHandler(ScaleItem_Click);
			// 
			// ECUItem
			// 
			this.ECUItem.MenuItems.Add(this.ecu_online);
			this.ECUItem.MenuItems.Add(this.timing);
			this.ECUItem.MenuItems.Add(this.Fuel);
			this.ECUItem.MenuItems.Add(this.Airflow);
			this.ECUItem.MenuItems.Add(this.RPMS);
			this.ECUItem.MenuItems.Add(this.tps);
			this.ECUItem.MenuItems.Add(this.Antilag);
			this.ECUItem.MenuItems.Add(this.knock);
			this.ECUItem.MenuItems.Add(this.Nitrous);
			this.ECUItem.MenuItems.Add(this.Dash);
			this.ECUItem.MenuItems.Add(this.Misc);
			this.ECUItem.MenuItems.Add(this.DTC);
			this.ECUItem.MenuItems.Add(this.menuItem25);
			this.ECUItem.MenuItems.Add(this.ECU_type);
			this.ECUItem.Text = "ECU";
			this.ECUItem.Popup +=new System.EventHandler(ECU_Click);
			// 
			// ecu_online
			// 
			this.ecu_online.Text = "Online";
			this.ecu_online.Click += new System.EventHandler(this.ecu_online_Click);
			// 
			// timing
			// 
			this.timing.Text = "Timing";
			this.timing.Click += new System.EventHandler(this.timing_Click);
			// 
			// Fuel
			// 
			this.Fuel.Text = "Fuel";
			this.Fuel.Click += new System.EventHandler(this.Fuel_Click);
			// 
			// Airflow
			// 
			this.Airflow.Text = "Airflow";
			this.Airflow.Click += new System.EventHandler(this.Airflow_Click);
			// 
			// RPMS
			// 
			this.RPMS.Text = "RPMS";
			this.RPMS.Click += new System.EventHandler(this.RPMS_Click);
			// 
			// tps
			// 
			this.tps.Text = "TPS";
			this.tps.Click += new System.EventHandler(this.tps_Click);
			// 
			// Antilag
			// 
			this.Antilag.Text = "Antilag";
			this.Antilag.Click += new System.EventHandler(this.Antilag_Click);
			// 
			// knock
			// 
			this.knock.Text = "Knock";
			this.knock.Click += new System.EventHandler(this.knock_Click);
			// 
			// Nitrous
			// 
			this.Nitrous.Text = "Nitrous";
			this.Nitrous.Click += new System.EventHandler(this.Nitrous_Click);
			// 
			// Dash
			// 
			this.Dash.Text = "Dash";
			this.Dash.Click += new System.EventHandler(this.Dash_Click);
			// 
			// Misc
			// 
			this.Misc.Text = "Misc";
			this.Misc.Click += new System.EventHandler(this.Misc_Click);
			// 
			// DTC
			// 
			this.DTC.Text = "DTC";
			this.DTC.Click += new System.EventHandler(this.DTC_Click);
			// 
			// menuItem25
			// 
			this.menuItem25.Text = "-";
			// 
			// ECU_type
			// 
			this.ECU_type.MenuItems.Add(this.earlymodel);
			this.ECU_type.MenuItems.Add(this.latemodel);
			this.ECU_type.Text = "ECU Type";
			// 
			// earlymodel
			// 
			this.earlymodel.Text ="1G";
			this.earlymodel.Click += new System.EventHandler(this.earlymodel_Click);			
			// 
			// latemodel
			// 
			this.latemodel.Text ="2G";
            this.latemodel.Click += new System.EventHandler(this.latemodel_Click);		
			// 
			// Load_save
			// 
			this.Load_save.MenuItems.Add(this.Load_from_disk);
			this.Load_save.MenuItems.Add(this.Save_to_disk);
			this.Load_save.MenuItems.Add(this.clear_loaded_config);
			this.Load_save.MenuItems.Add(this.Load_from_ecu);
			this.Load_save.MenuItems.Add(this.Save_to_Ecu);
			this.Load_save.Text = "Load/Save";
			this.Load_save.Popup += new System.EventHandler(this.Load_save_Click);
			// 
			// Load_from_disk
			// 
			this.Load_from_disk.Text = "Load From Disk";
			this.Load_from_disk.Click += new System.EventHandler(this.Load_from_disk_Click);
			// 
			// Save_to_disk
			// 
			this.Save_to_disk.Text = "Save To Disk";
			this.Save_to_disk.Click += new System.EventHandler(this.Save_to_disk_Click);
			// 
			// clear_loaded_config
			// 
			this.clear_loaded_config.Text = "Clear Loaded Config";
			this.clear_loaded_config.Click += new System.EventHandler(this.clear_loaded_config_Click);
			// 
			// Load_from_ecu
			// 
			this.Load_from_ecu.Text = "Load From ECU";
			this.Load_from_ecu.Click += new System.EventHandler(this.Load_from_ecu_Click);
			// 
			// Save_to_Ecu
			// 
			this.Save_to_Ecu.Text = " Save To ECU";
			this.Save_to_Ecu.Click += new System.EventHandler(this.Save_to_Ecu_Click);
			// 
			// Stream
			// 
			this.Stream.MenuItems.Add(this.Stream_on);
			this.Stream.MenuItems.Add(this.Capture);
			this.Stream.MenuItems.Add(this.captured_values);
			this.Stream.Text = "Stream";
			this.Stream.Popup += new System.EventHandler(this.Stream_Click);
			// 
			// Stream_on
			// 
			this.Stream_on.Text = "Stream ON";
			this.Stream_on.Click += new System.EventHandler(this.Stream_on_Click);
			// 
			// Capture
			// 
			this.Capture.Text = "Capture";
			this.Capture.Click += new System.EventHandler(this.Capture_Click);
			// 
			// captured_values
			// 
			this.captured_values.Text = "Captured Values";
			this.captured_values.Click += new System.EventHandler(this.captured_values_Click);
			// 
			// Form1
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.ResumeLayout(false);
		}
		#endregion

		#region Graph/blank
        /// <summary>
        /// Clicking an item that is already checked does nothing. Otherwise the panel is turned on
        /// and shown, and the two checks are swapped so exactly one of them stays ticked.
        /// </summary>
        private void Graph_Click(object sender, EventArgs e)
        {
            if (Graph.Checked) // nothing do to --> already graph is checked
            { 
                return;
            }
            else
            {
                grph.turnOn();
                grph.Show();
                Graph.Checked = true;
                Blank.Checked = false;
            }
        }
       		
        /// <summary>
        /// The mirror of Graph_Click. The panel is turned off as well as hidden, then the checks
        /// are swapped.
        /// </summary>
        private void Blank_Click(object sender, EventArgs e)
        {
            if (Blank.Checked) // nothing do to --> already blank is checked
            {
                return;
            }
            else
            {
                grph.turnOff();
                grph.Hide();
                Blank.Checked = true;
                Graph.Checked = false;
            }
            
        }

		/// <summary>
		/// The Scale window gets this form's graph panel and opens without a modal wait.
		/// </summary>
		private void ScaleItem_Click(object sender, EventArgs e)
		{
			Scale sc= new Scale(grph);
			sc.Show();
		}
		
		#endregion

    } // END PUBLIC CLASS
} // END NAMESPACE
