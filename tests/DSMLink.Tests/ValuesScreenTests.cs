/*
 * Tests the Values, Captured Values, property and alias screens, each run by its command thread
 * against the shared Dataset, Calcset and ECU. A GraphPanel is added to the UI host once and
 * turned on, so that changes to the display list can be checked on the graph. Rows are chosen in
 * C1FlexGrid lists by matching column 0, and buttons are pressed by name. A click that opens a
 * modal dialog is queued with BeginInvoke, so UI.Do returns and the test can find and answer that
 * dialog. Tests that change shared settings or tables set them back at the end.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using drarono;
using drarono.data;
using drarono.data.Calcroutines;
using drarono.gui;
using Xunit;
using Environment = drarono.data.Environment;

namespace DSMLink.Tests
{
	public class ValuesScreenTests : IClassFixture<StandIn>
	{
		/// <summary>
		/// Static so that every test instance shares the one panel added to the host.
		/// </summary>
		static GraphPanel graph;

		public ValuesScreenTests(StandIn standIn)
		{
			Environment.getECU().setOnline(false);
			// Each test starts from the same six display values.
			Environment.setDefaultCalcsetString("RPM,Speed,ThrotPos,Timing,Knock,CoolTmp");
			if (graph == null)
				graph = UI.Do(() =>
				{
					GraphPanel g = new GraphPanel();
					UI.Host.Controls.Add(g);
					g.turnOn();
					return g;
				});
		}

		static void Pick(C1FlexGrid grid, string name)
		{
			for (int i = 0; i < grid.Rows.Count; i++)
				if (name.Equals(grid[i, 0]))
				{
					// The grid gets focus before the row is selected, as a user's click would give
					// it.
					grid.Focus();
					grid.Select(i, 0);
					return;
				}
			throw new Exception(name + " is not listed");
		}

		static string[] Shown()
		{
			return Array.ConvertAll(Calcset.getInstance().getDisplayDescs(), d => d.getName());
		}

		[Fact]
		public void ChosenValuesBecomeTheDisplayListAndTheGraphsFunctions()
		{
			Dataset.getInstance().getDatablocks().Clear();
			Environment.getECU().setOnline(true);
			Dataset.getInstance().readECUTOC();
			ValuesCommndThread command = UI.Do(() => new ValuesCommndThread());
			Thread worker = UI.Start(command);
			DataValuesDialog dialog = command.valuesDialog;
			Assert.True(UI.WaitFor(() => dialog.Text == "Values"));
			// The graph's current checkboxes are kept so that the test can later prove they were
			// replaced.
			Control[] oldRows = UI.Do(() => graph.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<CheckBox>()).ToArray());
			Assert.NotEmpty(oldRows);
			UI.Do(() =>
			{
				C1FlexGrid right = (C1FlexGrid)UI.Find(dialog, "rightlist");
				Pick(right, "CoolTmp");
				UI.Click(dialog, "removeBtn");
				Pick(right, "Knock");
				UI.Click(dialog, "removeBtn");
				Pick((C1FlexGrid)UI.Find(dialog, "leftlist"), "AirFlow");
				UI.Click(dialog, "addBtn");
				UI.Click(dialog, "okBtn");
			});
			Assert.True(worker.Join(10000));
			// Removed names leave the list, and the added one goes to the end.
			Assert.Equal(new string[] { "RPM", "Speed", "ThrotPos", "Timing", "AirFlow" }, Shown());
			// The new list is saved as the default string.
			Assert.Equal("RPM,Speed,ThrotPos,Timing,AirFlow", Environment.getDefaultCalcsetString());
			Assert.True(UI.Do(() => graph.isDescDisplayed(4)));
			// Five values are shown, so index 5 is past the end.
			Assert.False(UI.Do(() => graph.isDescDisplayed(5)));
			// Every old checkbox row was disposed when the graph rebuilt its rows.
			Assert.All(oldRows, c => Assert.True(c.IsDisposed));
			Assert.True(dialog.IsDisposed);
		}

		[Fact]
		public void CapturedValuesOkWritesTheExtraTableThatTheNextTocHolds()
		{
			ECUCapturedValuesCommandThread command = UI.Do(() => new ECUCapturedValuesCommandThread());
			Thread worker = UI.Start(command);
			CapturedValues dialog = command.capturedDialog;
			Assert.True(UI.WaitFor(() => dialog.Text == "Captured Values"));
			UI.Do(() =>
			{
				Pick(dialog.sourceList, "Battery");
				UI.Click(dialog, "addBtn");
				// a five-volt input asks which input it is on
				Pick(dialog.sourceList, "GreddyBoost52");
				// Queued because this add brings up AliasSelectDialog, which would block the UI.Do
				// call.
				dialog.BeginInvoke(new Action(() => UI.Click(dialog, "addBtn")));
			});
			AliasSelectDialog alias = UI.Open<AliasSelectDialog>();
			UI.Do(() => FindButton(alias, "OK").PerformClick());
			Assert.True(UI.WaitFor(() => !alias.Visible));
			UI.Do(() => UI.Click(dialog, "ok_btn"));
			Assert.True(worker.Join(10000));
			// Battery's raw value joins the ECU's TOC once OK writes the table.
			Assert.Contains("RawBatVolts", Dataset.getInstance().getECUTOC().getVals());
			// the MDP sensor's input (0x97) carries GreddyBoost52
			Assert.Equal(new System.Collections.ArrayList { 0x97, 0x90 }, Environment.getECU().getTable());

			// seven extras take an eighth
			Environment.getECU().setTable(new ArrayList { 0xB7, 0xB8, 0xB9, 0xBA, 0xD1, 0xD7, 0xD8 });
			command = UI.Do(() => new ECUCapturedValuesCommandThread());
			worker = UI.Start(command);
			dialog = command.capturedDialog;
			Assert.True(UI.WaitFor(() => dialog.Text == "Captured Values"));
			UI.Do(() =>
			{
				Pick(dialog.sourceList, "Battery");
				dialog.BeginInvoke(new Action(() => UI.Click(dialog, "addBtn")));
			});
			UI.Do(() => UI.Click(dialog, "ok_btn"));
			Assert.True(worker.Join(10000));
			Assert.Equal(8, Environment.getECU().getTable().Count);
			// The extra table is emptied so later tests do not inherit eight entries.
			Environment.getECU().setTable(new System.Collections.ArrayList());
		}

		[Fact]
		public void APropertyPanelChangeChangesTheCalcRoutinesOutput()
		{
			Setup.Settings();
			// Fahrenheit is set as the personal value, so a units change made on the panel is what
			// moves the result.
			CalcProps.SetProperty(CalcProps.TEMPERATURE_UNITS_PROPNAME, CalcProps.TEMPERATURE_UNITS_FARENHEIT_VALUE, true);
			Dataset ds = Dataset.getInstance();
			ds.getDatablocks().Clear();
			ds.forceNewTOC(new TOC(1, new string[] { "RawCoolantTemp" }));
			ds.getDatablocks().Add(new Datablock(new float[] { 0, 128 }));
			Calcset.getInstance().setDisplayDescsByName(new string[] { "CoolTmp" });
			// Raw 128 gives 69.8 F, checked to two decimal places.
			Assert.Equal(69.8f, ((Datablock)Calcset.getInstance().getDatablocks()[0]).getValues()[1], 2);

			ValuesCommndThread command = UI.Do(() => new ValuesCommndThread());
			Thread worker = UI.Start(command);
			DataValuesDialog dialog = command.valuesDialog;
			Assert.True(UI.WaitFor(() => dialog.Text == "Values"));
			UI.Do(() =>
			{
				Pick((C1FlexGrid)UI.Find(dialog, "rightlist"), "CoolTmp");
				// Queued because the button opens the modal PropertyDialog.
				dialog.BeginInvoke(new Action(() => UI.Click(dialog, "propsBtn")));
			});
			PropertyDialog props = UI.Open<PropertyDialog>();
			UI.Do(() =>
			{
				FindCombo(props).SelectedItem = CalcProps.TEMPERATURE_UNITS_CELCIUS_VALUE;
				FindButton(props, "OK").PerformClick();
			});
			Assert.True(UI.WaitFor(() => props.IsDisposed));
			// The values dialog is cancelled, yet the change from the property dialog still holds.
			UI.Do(() => UI.Click(dialog, "cancelBtn"));
			Assert.True(worker.Join(10000));
			// The same raw value now gives (69.8 - 32) * 5 / 9 = 21 C.
			Assert.Equal(21f, ((Datablock)Calcset.getInstance().getDatablocks()[0]).getValues()[1], 2);

			// a stored unit that is no option stays when none is picked, and each row keeps its height
			CalcProps.SetProperty(CalcProps.TEMPERATURE_UNITS_PROPNAME, "Kelvin", true);
			SimplePropertyEditPanel panel = new SimplePropertyEditPanel(new ArrayList { BasicTempCalc.TemperatureUnitsDesc, TorqueCalc.TireWidthDesc, TorqueCalc.RimDiamDesc });
			UI.Do(() =>
			{
				panel.initialize();
				// Kelvin is not among the combo box's options, so nothing is selected, and
				// persisting keeps the stored value.
				panel.persistValues(true);
			});
			Assert.Equal("Kelvin", CalcProps.getProperty(CalcProps.TEMPERATURE_UNITS_PROPNAME));
			// Rows sit on a 30-pixel pitch with a 5-pixel offset.
			Assert.All(panel.Controls.Cast<Control>(), c => Assert.Equal(5, c.Top % 30));
			// Restores Fahrenheit for later tests.
			CalcProps.SetProperty(CalcProps.TEMPERATURE_UNITS_PROPNAME, CalcProps.TEMPERATURE_UNITS_FARENHEIT_VALUE, true);
		}

		[Fact]
		public void RenameThroughTheAliasDialogReplacesTheTocName()
		{
			Dataset ds = Dataset.getInstance();
			ds.getDatablocks().Clear();
			ds.forceNewTOC(new TOC(1, new string[] { "RawMPR", "RawMDPSensor" }));
			ValuesCommndThread command = UI.Do(() => new ValuesCommndThread());
			Thread worker = UI.Start(command);
			DataValuesDialog dialog = command.valuesDialog;
			Assert.True(UI.WaitFor(() => dialog.Text == "Values"));
			UI.Do(() =>
			{
				Pick((C1FlexGrid)UI.Find(dialog, "leftlist"), "RawMDPSensor");
				// Queued because renaming opens the modal AliasSelectDialog.
				dialog.BeginInvoke(new Action(() => UI.Click(dialog, "renameBtn")));
			});
			AliasSelectDialog alias = UI.Open<AliasSelectDialog>();
			UI.Do(() =>
			{
				ListBox list = (ListBox)FindControl<ListBox>(alias);
				list.SelectedItem = "FourBarSensor";
				FindButton(alias, "OK").PerformClick();
			});
			Assert.True(UI.WaitFor(() => !alias.Visible));
			UI.Do(() => UI.Click(dialog, "okBtn"));
			Assert.True(worker.Join(10000));
			// The chosen alias replaces RawMDPSensor in the TOC, in the same position.
			Assert.Equal(new string[] { "RawMPR", "FourBarSensor" }, ds.getTOC().getVals());
		}

		/// <summary>
		/// Searches depth first and returns the first control of type T, or null if none is found.
		/// </summary>
		static Control FindControl<T>(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					return c;
				Control inner = FindControl<T>(c);
				if (inner != null)
					return inner;
			}
			return null;
		}

		static ComboBox FindCombo(Control parent)
		{
			return (ComboBox)FindControl<ComboBox>(parent);
		}

		/// <summary>
		/// Looks only at direct children and returns null if no button matches.
		/// </summary>
		static Button FindButton(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
				if (c is Button && c.Text == text)
					return (Button)c;
			return null;
		}
	}
}
