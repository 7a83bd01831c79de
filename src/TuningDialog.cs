using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace drarono
{
	/// <summary>
	/// Base of the tuning screens, sized for the Pocket PC as TPS and Nitrous are: OK and Cancel
	/// buttons whose subscribers the command thread attaches, and a grid for the screens that show a table.
	/// </summary>
	public class TuningDialog : Form
	{
		protected System.Windows.Forms.Button ok;
		protected System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Collections.ArrayList subsok;
		private System.Collections.ArrayList subscancel;

		protected C1FlexGrid valueGrid;
		private int[] rowMin = new int[0];
		private int[] rowMax = new int[0];
		private Hashtable labelCounts = new Hashtable();

		/// <summary>
		/// Builds only OK and Cancel. valueGrid stays null until addGrid runs.
		/// </summary>
		public TuningDialog()
		{
			subsok = new System.Collections.ArrayList();
			subscancel = new System.Collections.ArrayList();
			this.ok = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();

			this.ok.Location = new System.Drawing.Point(16, 256);
			this.ok.Size = new System.Drawing.Size(72, 32);
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.okBtn_Click);

			this.Cancel.Location = new System.Drawing.Point(152, 256);
			this.Cancel.Size = new System.Drawing.Size(72, 32);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.cancelBtn_Click);

			this.Menu = mainMenu1;
			this.BackColor = System.Drawing.Color.Silver;
			// A 240x293 client area. The buttons at y 256, 32 high, end at 288.
			this.ClientSize = new System.Drawing.Size(240, 293);
			// With no title bar buttons, OK and Cancel are the only way out.
			this.ControlBox = false;
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.ok);
		}

		/// <summary>A screen that shows one table: a heading above a grid of its values.</summary>
		protected TuningDialog(string title, string heading) : this()
		{
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			label1.Location = new System.Drawing.Point(8, 8);
			label1.Size = new System.Drawing.Size(224, 20);
			label1.Text = heading;
			this.Controls.Add(label1);
			// The grid spans y 32 to 248, above the buttons at 256.
			addGrid(32, 216);
			this.Text = title;
		}

		//shows this dialog
		//ok and cancel disabled, dialog blocked
		public void show()
		{
			// Stays disabled until the command thread enables it.
			this.Visible = true;
			this.Enabled = false;
			this.Text = "Connecting .....";
			// Paints now instead of waiting for the message loop.
			this.Update();
		}

		public void Attachok(gotokbtn sub)
		{
			subsok.Add(sub);
		}

		public void Attachcancel(gotcancel sub)
		{
			subscancel.Add(sub);
		}

		public void Remok(gotokbtn sub)
		{
			subsok.Remove(sub);
		}

		public void Remcancel(gotcancel sub)
		{
			subscancel.Remove(sub);
		}

		public void Notifyok()
		{
			// Handlers must not attach or remove during notification, because the ArrayList
			// enumerator throws if the list changes.
			foreach (gotokbtn sub in subsok) sub();
		}

		public void Notifycancel()
		{
			foreach (gotcancel sub in subscancel) sub();
		}

		private void okBtn_Click(System.Object sender, System.EventArgs e)
		{
			Notifyok();
		}

		private void cancelBtn_Click(System.Object sender, System.EventArgs e)
		{
			Notifycancel();
		}

		/// <summary>Shows the parts the connected ECU has; by default all.</summary>
		public virtual void setCapability()
		{
		}

		/// <summary>Adds a two column grid: a label and a value a row.</summary>
		protected C1FlexGrid addGrid(int top, int height)
		{
			valueGrid = new C1FlexGrid();
			valueGrid.Location = new System.Drawing.Point(8, top);
			valueGrid.Size = new System.Drawing.Size(224, height);
			valueGrid.Cols.Count = 2;
			valueGrid.AllowEditing = true;
			valueGrid.SelectionMode = SelectionModeEnum.Cell;
			this.Controls.Add(valueGrid);
			return valueGrid;
		}

		/// <summary>Adds count rows, numbered on from the label's earlier rows; their values are kept in [min, max].</summary>
		protected void addRows(string label, int count, int min, int max)
		{
			// The bounds arrays are indexed by grid row. They grow to the new row count and keep
			// the bounds of earlier rows.
			int first = valueGrid.Rows.Count;
			int[] mins = new int[first + count];
			int[] maxs = new int[first + count];
			Array.Copy(rowMin, mins, first);
			Array.Copy(rowMax, maxs, first);
			// The Hashtable gives null for a label not seen yet. A second addRows("Advance", 4,
			// ...) after 16 rows numbers them Advance 17 to 20.
			int number = labelCounts[label] == null ? 0 : (int)labelCounts[label];
			labelCounts[label] = number + count;
			for (int i = 0; i < count; i++)
			{
				// The tab splits the text into the two columns, and every new row shows 0.
				valueGrid.AddItem(label + " " + (number + i + 1) + "\t0");
				mins[first + i] = min;
				maxs[first + i] = max;
			}
			rowMin = mins;
			rowMax = maxs;
			valueGrid.AutoSizeCol(0);
		}

		/// <summary>
		/// row must be one added by addRows, or rowMin throws on the index.
		/// </summary>
		public void SetValue(int row, int value)
		{
			valueGrid[row, 1] = Convert.ToString(inRange(row, value));
		}

		private int inRange(int row, int value)
		{
			// With -128 to 127, 200 gives 127 and -300 gives -128.
			return Math.Max(rowMin[row], Math.Min(rowMax[row], value));
		}

		/// <summary>The row's value, put back inside its range; text that is no number reads as 0.</summary>
		public int GetValue(int row)
		{
			int value;
			// The invariant culture keeps parsing independent of the device locale.
			if (!int.TryParse(Convert.ToString(valueGrid[row, 1]), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				value = 0;
			value = inRange(row, value);
			// Writes the clamped value back, so the grid shows what is returned.
			valueGrid[row, 1] = Convert.ToString(value);
			return value;
		}
	}
}
