// STAND-IN: a small working replacement for ComponentOne's C1.Win.C1FlexGrid grid, which no package
// registry serves. It keeps only the members DSMLink calls, on a one-column DataGridView: rows that
// hold strings, a selected row (RowSel), EnterCell when the cursor moves, named row styles read from
// the StyleInfo string, and AddItem/RemoveItem.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public enum AllowDraggingEnum { None }
	public enum AllowResizingEnum { None, Rows }
	public enum AllowSortingEnum { None }
	public enum FocusRectEnum { Inset }
	public enum HighLightEnum { WithFocus, Always }
	public enum SelectionModeEnum { Cell, Row }

	/// <summary>A named style for rows; StyleInfo gives its colors.</summary>
	public class CellStyle
	{
		public Color BackColor;
		public Color ForeColor;

		public CellStyle(Color back, Color fore)
		{
			BackColor = back;
			ForeColor = fore;
		}
	}

	public class CellStyleCollection
	{
		private Hashtable styles = new Hashtable();

		internal CellStyleCollection()
		{
			styles["Normal"] = new CellStyle(SystemColors.Window, SystemColors.WindowText);
			styles["Frozen"] = new CellStyle(SystemColors.Control, SystemColors.ControlText);
			styles["Highlight"] = new CellStyle(SystemColors.Highlight, SystemColors.HighlightText);
		}

		public CellStyle this[string name]
		{
			get
			{
				if (styles[name] == null)
					styles[name] = new CellStyle(Normal.BackColor, Normal.ForeColor);
				return (CellStyle)styles[name];
			}
		}

		public CellStyle Normal
		{
			get { return this["Normal"]; }
		}

		public CellStyle Frozen
		{
			get { return this["Frozen"]; }
		}
	}

	public class Row
	{
		private DataGridViewRow row;

		internal Row(DataGridViewRow _row)
		{
			row = _row;
		}

		public CellStyle Style
		{
			set
			{
				// Copies the two colors once, so later edits to the CellStyle don't reach this
				// row, unlike C1FlexGrid, whose rows keep the style object itself.
				row.DefaultCellStyle.BackColor = value.BackColor;
				row.DefaultCellStyle.ForeColor = value.ForeColor;
			}
		}
	}

	public class RowCollection
	{
		private DataGridView grid;

		internal RowCollection(DataGridView _grid)
		{
			grid = _grid;
		}

		public int Count
		{
			get { return grid.Rows.Count; }
			set
			{
				if (value == 0)
					grid.Rows.Clear();
				while (grid.Rows.Count > value)
					grid.Rows.RemoveAt(grid.Rows.Count - 1);
				if (grid.Rows.Count < value)
					grid.Rows.Add(value - grid.Rows.Count);
			}
		}

		/// <summary>
		/// These are plain fields in this stub. Setting Fixed adds no header rows, and Count holds
		/// only data rows, unlike C1FlexGrid, where fixed rows are part of the grid and of Count.
		/// </summary>
		public int Fixed;
		public int MaxSize;

		public Row this[int index]
		{
			get { return new Row(grid.Rows[index]); }
		}

		public void Remove(int index)
		{
			grid.Rows.RemoveAt(index);
		}
	}

	public class ColumnCollection
	{
		private DataGridView grid;

		internal ColumnCollection(DataGridView _grid)
		{
			grid = _grid;
		}

		public int Count
		{
			get { return grid.ColumnCount; }
			set { grid.ColumnCount = value; }
		}

		public int Fixed;
	}

	public class C1FlexGrid : DataGridView
	{
		private RowCollection rows;
		private ColumnCollection cols;
		private CellStyleCollection styles = new CellStyleCollection();
		private string styleInfo = string.Empty;
		private SelectionModeEnum selectionMode = SelectionModeEnum.Cell;

		public event EventHandler EnterCell;

		public C1FlexGrid()
		{
			rows = new RowCollection(this);
			cols = new ColumnCollection(this);
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			RowHeadersVisible = false;
			ColumnHeadersVisible = false;
			MultiSelect = false;
			ReadOnly = true;
			ColumnCount = 1;
			CurrentCellChanged += new EventHandler(cursorMoved);
		}

		private void cursorMoved(object sender, EventArgs e)
		{
			if (EnterCell != null)
				EnterCell(this, e);
		}

		public new RowCollection Rows
		{
			get { return rows; }
		}

		public ColumnCollection Cols
		{
			get { return cols; }
		}

		public CellStyleCollection Styles
		{
			get { return styles; }
		}

		/// <summary>
		/// These are plain fields that change nothing in this stub, while C1FlexGrid acts on
		/// dragging, sorting, the focus rectangle and highlighting.
		/// </summary>
		public AllowDraggingEnum AllowDragging;
		public AllowSortingEnum AllowSorting;
		public FocusRectEnum FocusRect;
		public HighLightEnum HighLight;
		public bool AutoResize;
		public bool ShowSort;
		public string SupportInfo;

		public bool AllowEditing
		{
			get { return !ReadOnly; }
			set { ReadOnly = !value; }
		}

		public AllowResizingEnum AllowResizing
		{
			set { AllowUserToResizeRows = value == AllowResizingEnum.Rows; }
		}

		public new SelectionModeEnum SelectionMode
		{
			get { return selectionMode; }
			set
			{
				selectionMode = value;
				base.SelectionMode = value == SelectionModeEnum.Row ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
			}
		}

		/// <summary>Styles by name, tab separated: Name{BackColor:color;ForeColor:color;}</summary>
		public string StyleInfo
		{
			get { return styleInfo; }
			set
			{
				styleInfo = value == null ? string.Empty : value;
				foreach (string entry in styleInfo.Split('\t'))
				{
					int open = entry.IndexOf('{');
					if (open < 1 || !entry.EndsWith("}"))
						continue;
					CellStyle style = styles[entry.Substring(0, open).Trim()];
					foreach (string attr in entry.Substring(open + 1, entry.Length - open - 2).Split(';'))
					{
						string[] pair = attr.Split(':');
						if (pair.Length != 2)
							continue;
						// Only BackColor and ForeColor given as color names are read here;
						// C1FlexGrid's style strings carry many more attributes, which this stub
						// skips.
						Color color = Color.FromName(pair[1].Trim());
						if (pair[0].Trim() == "BackColor")
							style.BackColor = color;
						else if (pair[0].Trim() == "ForeColor")
							style.ForeColor = color;
					}
				}
				DefaultCellStyle.BackColor = styles.Normal.BackColor;
				DefaultCellStyle.ForeColor = styles.Normal.ForeColor;
				DefaultCellStyle.SelectionBackColor = styles["Highlight"].BackColor;
				DefaultCellStyle.SelectionForeColor = styles["Highlight"].ForeColor;
			}
		}

		/// <summary>The selected row, -1 for none.</summary>
		public int RowSel
		{
			// Reads and moves the cursor cell's row, while in C1FlexGrid RowSel is the far end of
			// the selection and Row is the cursor.
			get { return CurrentCell == null ? -1 : CurrentCell.RowIndex; }
			set
			{
				if (value < 0 || value >= base.Rows.Count)
				{
					CurrentCell = null;
					ClearSelection();
				}
				else
					Select(value, 0);
			}
		}

		/// <summary>The last row that shows, -1 when there are none.</summary>
		public int BottomRow
		{
			get
			{
				if (base.Rows.Count == 0)
					return -1;
				int shown = DisplayedRowCount(true);
				return Math.Min(base.Rows.Count, FirstDisplayedScrollingRowIndex + Math.Max(shown, 1)) - 1;
			}
		}

		public new object this[int row, int col]
		{
			get
			{
				if (row < 0 || row >= base.Rows.Count)
					return null;
				return base.Rows[row].Cells[col].Value;
			}
			set { base.Rows[row].Cells[col].Value = value; }
		}

		/// <summary>Adds a row; tabs separate its columns' text.</summary>
		public void AddItem(string text)
		{
			base.Rows.Add(text.Split('\t'));
		}

		public void AddItem(string text, int index)
		{
			base.Rows.Insert(index, text.Split('\t'));
		}

		public void RemoveItem(int index)
		{
			base.Rows.RemoveAt(index);
		}

		public void RemoveItem()
		{
			base.Rows.RemoveAt(base.Rows.Count - 1);
		}

		public void Select(int row, int col)
		{
			CurrentCell = base.Rows[row].Cells[col];
			base.Rows[row].Selected = true;
		}

		/// <summary>Clears the cells' text.</summary>
		public void Clear()
		{
			foreach (DataGridViewRow r in base.Rows)
				foreach (DataGridViewCell c in r.Cells)
					c.Value = null;
		}

		public void AutoSizeCol(int col)
		{
			AutoResizeColumn(col, DataGridViewAutoSizeColumnMode.AllCells);
		}
	}
}
