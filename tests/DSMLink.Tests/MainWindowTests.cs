using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using drarono;
using drarono.data;
using drarono.ecucomm;
using Xunit;
using Environment = drarono.data.Environment;

namespace DSMLink.Tests
{
	public class MainWindowTests : IClassFixture<StandIn>
	{
		/// <summary>
		/// Static because xunit makes a new instance for each test, and every instance must drive
		/// the same window.
		/// </summary>
		static Form1 main;
		StandIn standIn;
		ECU ecu = Environment.getECU();
		Dataset ds = Dataset.getInstance();

		public MainWindowTests(StandIn _standIn)
		{
			standIn = _standIn;
			if (main == null)
				Start();
			Environment.set_PortID(standIn.Ecu.getPort().ToString());
			Environment.setDefaultCalcsetString("RPM,Speed,ThrotPos,Timing,Knock,CoolTmp");
			// Going offline makes the next command connect afresh to the port set just above.
			ecu.setOnline(false);
		}

		/// <summary>The program's start on a first run: no settings, so SelectECU asks for the ECU type.</summary>
		static void Start()
		{
			string prefs = Path.Combine(Path.GetDirectoryName(typeof(Environment).Assembly.Location), "dsmlink.prefs.txt");
			// With no prefs file, loadProps starts from defaults and Form1 has to ask for the ECU
			// type.
			File.Delete(prefs);
			Environment.loadProps();
			// The construction is queued with BeginInvoke, so this call returns and the test
			// thread is free to find and answer SelectECU before main is set.
			UI.Do(() => UI.Host.BeginInvoke(new Action(() => { main = new Form1(); main.Show(); })));
			SelectECU select = UI.Open<SelectECU>();
			// This picks the 2G choice, which the first test checks as ECUMap.ALL_2G_ECU_IDS.
			UI.Do(() => UI.Click(select, "button2g"));
			Assert.True(UI.WaitFor(() => main != null && main.Visible));
		}

		static string Temp(string name)
		{
			string file = Setup.TempFile(name);
			// The file is deleted so that a wait on File.Exists cannot pass on a leftover from an
			// earlier run.
			File.Delete(file);
			return file;
		}

		/// <summary>Stream > Capture until the dataset holds some blocks, then Stream > Capture Stop.</summary>
		void CaptureAndStop(int blocks)
		{
			UI.Menu(main, "Stream", "Capture");
			Assert.True(UI.WaitFor(() => ecu.isStreaming() && ds.getDatablocks().Count >= blocks));
			UI.Menu(main, "Stream", "Capture Stop");
			// main.Enabled turning true marks the end of the stop command's thread.
			Assert.True(UI.WaitFor(() => !ecu.isStreaming() && main.Enabled));
		}

		/// <summary>Clicks the graph x pixels left of its right edge, as a user does; returns the slider's value after.</summary>
		static int ClickGraph(int x)
		{
			return UI.Do(() =>
			{
				Control graph = Graph();
				// OnMouseDown is protected, so it is called by reflection; the x position is
				// measured from the right edge, and y is fixed at 10.
				typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(graph, new object[] { new MouseEventArgs(MouseButtons.Left, 1, graph.Width - x, 10, 0) });
				// The slider is reached by position, as the first child of the first sibling
				// control under the graph's parent.
				return ((TrackBar)graph.Parent.Controls[0].Controls[0]).Value;
			});
		}

		static drarono.gui.graph.Graph Graph()
		{
			foreach (Control c in main.Controls)
				if (c is drarono.gui.GraphPanel)
					return (drarono.gui.graph.Graph)c.Controls[1];
			// Returns null if the window holds no GraphPanel.
			return null;
		}

		[Fact]
		public void TheStartBuildsTheMainWindowAfterAskingTheEcuType()
		{
			Assert.Equal(ECUMap.ALL_2G_ECU_IDS, Environment.getSelectedECUID());
			Assert.True(Environment.hasSelectedECUID());
			string[] menus = UI.Do(() =>
			{
				string[] texts = new string[main.Menu.MenuItems.Count];
				for (int i = 0; i < texts.Length; i++)
					texts[i] = main.Menu.MenuItems[i].Text;
				return texts;
			});
			// The menu texts are read on the UI thread and compared in order.
			Assert.Equal(new string[] { "File", "Display", "ECU", "Load/Save", "Stream" }, menus);
		}

		[Fact]
		public void OnlineAndOfflineFollowTheMenuText()
		{
			UI.Menu(main, "ECU", "Online");
			Assert.True(UI.WaitFor(() => ecu.isOnline() && main.Enabled));
			UI.Menu(main, "ECU", "Offline");
			Assert.True(UI.WaitFor(() => !ecu.isOnline() && main.Enabled));
		}

		[Fact]
		public void StreamOnBringsLiveValuesAndStreamOffStopsThem()
		{
			// after a capture has stopped, its file does not hold the live values back
			CaptureAndStop(5);
			// Deleting the capture file shows that streaming does not depend on it.
			File.Delete(ds.getFilename());
			ArrayList blocks = Calcset.getInstance().getDatablocks();
			object captured = blocks[blocks.Count - 1];

			UI.Menu(main, "Stream", "Stream On");
			// The stream counts as live once the calc blocks number more than 3 and the last block
			// is no longer the captured one.
			Assert.True(UI.WaitFor(() => ecu.isStreaming() && blocks.Count > 3 && blocks[blocks.Count - 1] != captured));
			Assert.Equal("RawMPR", ds.getTOC().getVals()[0]);
			// a click on the graph selects a streamed block
			Assert.InRange(ClickGraph(60), 0, blocks.Count - 1);
			UI.Menu(main, "Stream", "Stream Off");
			Assert.True(UI.WaitFor(() => !ecu.isStreaming() && main.Enabled));
		}

		[Fact]
		public void CaptureWritesADatFileAndExportWritesItsDisplayedValues()
		{
			CaptureAndStop(10);
			string captured = ds.getFilename();
			try
			{
				Assert.StartsWith(Environment.getLastSaveDirectory(), captured);
				// Capture names its file itself in the last save directory, as "run", digits, a
				// dash, digits, then ".dat".
				Assert.Matches("run[0-9]+-[0-9]+\\.dat$", captured);
				int blocks = ds.getDatablocks().Count;

				string csv = Temp("export.csv");
				UI.Menu(main, "File", "Export");
				UI.AnswerFileDialog(csv);
				Assert.True(UI.WaitFor(() => File.Exists(csv) && main.Enabled));
				// The file can exist before the writer finishes, so the test pauses before reading
				// it.
				Thread.Sleep(200);
				string[] lines = File.ReadAllLines(csv);
				Assert.Equal("Timestamp (us),RPM (rpm),Speed (mph),ThrotPos (%),Timing (deg),Knock (deg),CoolTmp (F)", lines[0]);
				// The file holds one header line plus one line for each block; each line has a
				// timestamp and the six display values.
				Assert.Equal(blocks + 1, lines.Length);
				Assert.Equal(7, lines[1].Split(',').Length);
				Assert.Equal("190", lines[1].Split(',')[6]);
			}
			finally
			{
				// The capture file is removed even when an assertion fails.
				File.Delete(captured);
			}
		}

		[Fact]
		public void OpenLoadsADatFileAndCloseDropsIt()
		{
			string file = Temp("open.dat");
			ds.getDatablocks().Clear();
			ds.forceNewTOC(new TOC(ECUMap.ECU_95_V2_ID, new string[] { "RawMPR", "LatestSpeed" }));
			ds.getDatablocks().Add(new Datablock(new float[] { 0, 1875, 20 }));
			ds.getDatablocks().Add(new Datablock(new float[] { 50000, 1250, 22 }));
			ds.saveAs(file);
			// The dataset is cleared so that only the File > Open command can bring the data back.
			ds.reset();

			UI.Menu(main, "File", "Open");
			UI.AnswerFileDialog(file);
			Assert.True(UI.WaitFor(() => ds.hasData()));
			Assert.Equal(file, ds.getFilename());
			Assert.Equal(new string[] { "RawMPR", "LatestSpeed" }, ds.getTOC().getVals());

			// a click on the graph right of the last point selects the last block, under a marker that shows
			Assert.Equal(1, ClickGraph(1));
			UI.Do(() => Graph().GraphBackground = System.Drawing.Color.Black);
			// On a black background the marker must turn white to stay visible.
			Assert.Equal(System.Drawing.Color.White.ToArgb(), Graph().MarkerColor.ToArgb());

			UI.Menu(main, "File", "Close");
			Assert.True(UI.WaitFor(() => !ds.hasData()));
			Assert.Null(ds.getFilename());
		}

		[Fact]
		public void TablesLoadFromTheEcuSaveToDiskAndPushBackToTheEcu()
		{
			UI.Menu(main, "Load/Save", "Load From ECU");
			Assert.True(UI.WaitFor(() => ecu.hasCacheData() && main.Enabled));
			string file = Temp("tables.ecu");
			UI.Menu(main, "Load/Save", "Save To Disk");
			UI.AnswerFileDialog(file);
			Assert.True(UI.WaitFor(() => File.Exists(file)));

			ecu.setKnockTable(new int[] { 1, 2 });
			UI.Menu(main, "Load/Save", "Load From Disk");
			UI.AnswerFileDialog(file);
			Assert.True(UI.WaitFor(() => ecu.isLoadedData()));
			UI.Menu(main, "Load/Save", "Save To ECU");
			Assert.True(UI.WaitFor(() => main.Enabled && standIn.Ecu.getTable(ECU.KNOCK_V1_CAPABILITY_ID)[0] == 20));
			UI.Menu(main, "Load/Save", "Clear Loaded Config");
			Assert.True(UI.WaitFor(() => !ecu.isLoadedData()));
		}
	}
}
