/*
 * Lets the user pick up to six display descriptors for the current ECU, moving names from an
 * "Available" grid into a "Selected" grid, reordering them, swapping an aliased value for another
 * location name, and editing a descriptor's properties. The constructor builds the form with every
 * control disabled; initialize() must run before the buttons are used, because it loads the
 * Calcset and Dataset state, the TOC copies, ecuid and allDescs, then enables the controls and
 * fills both grids. Each button handler moves plain strings between the grids and then calls
 * UpdateLists to restyle the rows. OK writes the selected names into the Calcset, pushes a renamed
 * TOC if needed and calls the OK subscribers. Cancel saves only property edits and calls the
 * cancel subscribers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using drarono.data;
using drarono.ecucomm;

namespace drarono
{
	/// <summary>
	/// Summary description for DataValuesDialog.
	/// </summary>
	public class DataValuesDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label					 label1;
		private System.Windows.Forms.Label					 label2;
		private System.Windows.Forms.Label					 label3;
		private C1.Win.C1FlexGrid.C1FlexGrid				 leftlist;
		private C1.Win.C1FlexGrid.C1FlexGrid				 rightlist;
		private System.Windows.Forms.Button					 addBtn;
		private System.Windows.Forms.Button					 removeBtn;
		private System.Windows.Forms.Button					 upBtn;
		private System.Windows.Forms.Button					 downBtn;
		private System.Windows.Forms.Button					 renameBtn;
		private System.Windows.Forms.Button					 propsBtn;
		private System.Windows.Forms.Button					 okBtn;

		private System.Windows.Forms.Button					 cancelBtn;
		/// <summary>
		/// Scratch list used only by removeBtn_Click to sort the left grid's names.
		/// </summary>
		private	System.Collections.ArrayList				 arry;
		private	ECU											 ecu=null;
		/// <summary>
		/// Separator row in the left grid: calculated names sit above it and raw ECU values below
		/// it. Selecting it disables add, rename and props.
		/// </summary>
		private string										 RAW_SEP_STRING="*** RAW ECU VALUES FOLLOW ***";
		protected int										 ecuid=0;
		/// <summary>
		/// allDescs and validDescs are read at the same index; validDescs is rebuilt from
		/// combinedTOC on each subInit.
		/// </summary>
		protected DisplayDesc[]								 allDescs = null;
		protected bool[]									 validDescs;	
		private Dataset										 dataset=null;
		private Calcset										 calcset=null;
		/// <summary>
		/// workingTOC is a copy of the dataset TOC that renames edit. combinedTOC also merges the
		/// ECU base and extra TOCs when online; otherwise, or if a merge throws, it is the same
		/// object as workingTOC.
		/// </summary>
		private TOC											 workingTOC=null;
		private TOC											 combinedTOC=null;
		/// <summary>
		/// Set by a rename; doOKUpdate clears it and hands workingTOC to the dataset.
		/// </summary>
		private bool										 renameDone=false;
		/// <summary>
		/// Set when a property dialog closes without Cancel, so doCancelUpdate still saves those
		/// property edits.
		/// </summary>
		private bool										 propsUpdateDone=false;
		private	bool										 found=false;
		private AliasSelectDialog							 aliasDialog=null;
		/// <summary>
		/// Delegates called in the order added, by Notifyok and Notifycancel.
		/// </summary>
		public System.Collections.ArrayList					 subsok;
		public System.Collections.ArrayList					 subscancel;
		
		// 0 = Right list, 1 = Left List and 2 = Neither
		int													 flexgridcalledfrom=2;

		/// <summary>
		/// Default constructor
		/// </summary>
		public DataValuesDialog() : base()
		{
			InitializeComponent();
			arry=new System.Collections.ArrayList();
			subsok = new System.Collections.ArrayList();
			subscancel = new System.Collections.ArrayList();
			dataset=Dataset.getInstance();
			this.Visible=true;
			this.Enabled=true;
			// I don't know why we need this, but we just end up with an empty form without it.
			this.Show();
			leftlist.Cols.Count=1;
			rightlist.Cols.Count=1;
			leftlist.Enabled=true;
			rightlist.Enabled=true;    
			// Controls stay disabled until initialize() passes false.
			Disable_Controls(true);

		}//end default constructor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

	#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// Create Fonts
			Font heading_font=new Font("Tahoma",9F,FontStyle.Bold);			
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataValuesDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.leftlist = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.rightlist = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.addBtn = new System.Windows.Forms.Button();
            this.removeBtn = new System.Windows.Forms.Button();
            this.upBtn = new System.Windows.Forms.Button();
            this.downBtn = new System.Windows.Forms.Button();
            this.renameBtn = new System.Windows.Forms.Button();
            this.propsBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
    
			this.label1.Font = heading_font;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 32);
			this.label1.Text = "If Desired Values Not Listed, Add to ECU with ECU->Captured Values ";
			
			// 
			// label2
			// 
			this.label2.Font = heading_font;
			this.label2.Location = new System.Drawing.Point(16, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.Text = "Available";
			
			// 
			// label3
			// 
			this.label3.Font = heading_font;
			this.label3.Location = new System.Drawing.Point(142, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.Text = "Selected";
			
			// 
			// leftlist
			// 
			this.leftlist.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.leftlist.AllowEditing = false;
			this.leftlist.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
			this.leftlist.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.leftlist.Cols.Count = 1;
			this.leftlist.Cols.Fixed = 0;
			this.leftlist.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.Inset;
			this.leftlist.ForeColor = System.Drawing.SystemColors.WindowText;
			this.leftlist.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
			this.leftlist.Location = new System.Drawing.Point(3, 51);
			this.leftlist.Name = "leftlist";
			this.leftlist.Rows.Count = 0;
			this.leftlist.Rows.Fixed = 0;
			this.leftlist.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Cell;
			this.leftlist.Size = new System.Drawing.Size(85, 181);
			this.leftlist.StyleInfo = ((string)(resources.GetObject("leftlist.StyleInfo")));
			this.leftlist.SupportInfo = "]NU(^jb:0iv<>Tq{QZ=~3/V(nt";
            this.leftlist.TabIndex = 9;
			this.leftlist.GotFocus += new System.EventHandler(this.ll_gotFocus);
			this.leftlist.EnterCell += new System.EventHandler(this.leftlist_EnterCell);
			// 
			// rightlist
			// 
			this.rightlist.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.rightlist.AllowEditing = false;
			this.rightlist.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.Rows;
			this.rightlist.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.rightlist.AutoResize = false;
			this.rightlist.Cols.Count = 1;
			this.rightlist.Cols.Fixed = 0;
			this.rightlist.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.Inset;
			this.rightlist.ForeColor = System.Drawing.SystemColors.WindowText;
			this.rightlist.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
			this.rightlist.Location = new System.Drawing.Point(150, 51);
			this.rightlist.Name = "rightlist";
			this.rightlist.Rows.Count = 0;
			this.rightlist.Rows.Fixed = 0;
			this.rightlist.Rows.MaxSize = 600;
			this.rightlist.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Cell;
			this.rightlist.ShowSort = false;
			this.rightlist.Size = new System.Drawing.Size(87, 181);
			this.rightlist.StyleInfo = ((string)(resources.GetObject("rightlist.StyleInfo")));
			this.rightlist.SupportInfo = "DIK*l*4)>TMZdp$\"aP-:%!VlX\u007Fqgu";
            this.rightlist.TabIndex = 8;
			this.rightlist.GotFocus += new System.EventHandler(this.rlgotfocus);
			this.rightlist.EnterCell += new System.EventHandler(this.rightlist_EnterCell);

			// 
			// addBtn
			// 
			this.addBtn.Location = new System.Drawing.Point(96, 55);
			this.addBtn.Name = "addBtn";
			this.addBtn.Size = new System.Drawing.Size(48, 24);
            this.addBtn.TabIndex = 7;
			this.addBtn.Text = "--->";
			this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
			
			// 
			// removeBtn
			// 
			this.removeBtn.Location = new System.Drawing.Point(96, 81);
			this.removeBtn.Name = "removeBtn";
			this.removeBtn.Size = new System.Drawing.Size(48, 24);
            this.removeBtn.TabIndex = 6;
			this.removeBtn.Text = "<---";
			this.removeBtn.Click += new System.EventHandler(this.removeBtn_Click);
			
			// 
			// upBtn
			// 
			this.upBtn.Location = new System.Drawing.Point(96, 131);
			this.upBtn.Name = "upBtn";
			this.upBtn.Size = new System.Drawing.Size(48, 24);
            this.upBtn.TabIndex = 5;
			this.upBtn.Text = "UP";
			this.upBtn.Click += new System.EventHandler(this.upBtn_Click);
			
			// 
			// downBtn
			// 
			this.downBtn.Location = new System.Drawing.Point(96, 107);
			this.downBtn.Name = "downBtn";
			this.downBtn.Size = new System.Drawing.Size(48, 24);
            this.downBtn.TabIndex = 4;
			this.downBtn.Text = "Down";
			this.downBtn.Click += new System.EventHandler(this.downBtn_Click);
			
			// 
			// renameBtn
			// 
			this.renameBtn.Location = new System.Drawing.Point(88, 183);
			this.renameBtn.Name = "renameBtn";
			this.renameBtn.Size = new System.Drawing.Size(62, 24);
            this.renameBtn.TabIndex = 3;
			this.renameBtn.Text = "Rename";
			this.renameBtn.Click += new System.EventHandler(this.renameBtn_Click);
			
			// 
			// propsBtn
			// 
			this.propsBtn.Location = new System.Drawing.Point(96, 157);
			this.propsBtn.Name = "propsBtn";
			this.propsBtn.Size = new System.Drawing.Size(48, 24);
            this.propsBtn.TabIndex = 2;
			this.propsBtn.Text = "Props";
			this.propsBtn.Click += new System.EventHandler(this.propsBtn_Click);
			
			// 
			// okBtn
			// 
			this.okBtn.Location = new System.Drawing.Point(16, 248);
			this.okBtn.Name = "okBtn";
			this.okBtn.Size = new System.Drawing.Size(72, 32);
            this.okBtn.TabIndex = 1;
			this.okBtn.Text = "OK";
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			
			// 
			// cancelBtn
			// 
			this.cancelBtn.Location = new System.Drawing.Point(152, 248);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(72, 32);
            this.cancelBtn.TabIndex = 0;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			
			// 
			// DataValuesDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.ClientSize = new System.Drawing.Size(240, 287);
			this.ControlBox = false;
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.propsBtn);
			this.Controls.Add(this.renameBtn);
			this.Controls.Add(this.downBtn);
			this.Controls.Add(this.upBtn);
			this.Controls.Add(this.removeBtn);
			this.Controls.Add(this.addBtn);
			this.Controls.Add(this.rightlist);
			this.Controls.Add(this.leftlist);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.KeyPreview = true;
			this.Name = "DataValuesDialog";
			this.Text = "DataValuesDialog";
            this.ResumeLayout(false);

		}

	#endregion

		// ADD SELECTED CLICKED //////////////////////////////////
		private void addBtn_Click(System.Object sender, System.EventArgs e) 
		{
			String selected=null;
			// RowSel is -1 when the left grid has no selection, so the add button is switched off
			// instead.
			int rowsel=leftlist.RowSel;
			if(rowsel == -1)
			{
				addBtn.Enabled = false;
				return;
			}
			selected=(String)leftlist[rowsel,0];
			// Limits the selected grid to six rows: with 5 rows an add makes 6, and the next add
			// only shows the message.
			if(rightlist.Rows.Count <6)
			{
				// add selected to right and remove from left
				leftlist.RemoveItem(rowsel);
			
				rightlist.AddItem(selected);
				rightlist.Focus();
				// Selects the row just appended, which is always the last one.
				this.rightlist.Select(this.rightlist.Rows.Count-1,0);
			}
			else if(rightlist.Rows.Count >= 6)
			{
				System.Windows.Forms.MessageBox.Show(" Only up to six items are allowed ");
			}
			// Runs even when nothing moved, so row styles and column widths are recomputed.
			UpdateLists();
		} //End AddBtn_Click ///////////////////////////////////////

		// REMOVED _SELECTED CLICKED /////////////////////////
        private void removeBtn_Click(System.Object sender, System.EventArgs e) 
		{
			int rowsel=rightlist.RowSel;
			if(rowsel < 0)
			{
				removeBtn.Enabled = false;
				return;
			}
			String selected=(String)rightlist[rowsel,0];
				rightlist.RemoveItem(rowsel);
				leftlist.AddItem(selected);

			// sort left table
			{
				// Rebuilds the left grid in sorted order by copying every name out, sorting,
				// clearing the grid and re-adding the non-raw names, then the separator, then the
				// raw ones. The old separator is skipped during the copy so only one remains.
				if(arry.Count >0)
					arry.Clear();
				for(int i=0;i < leftlist.Rows.Count;i++)
				{
					arry.Add(leftlist[i,0]);
				}
				arry.Sort();
				leftlist.Clear();
				leftlist.Rows.Count=0;
				leftlist.Cols.Count=1;
				
				ArrayList rawVals=new ArrayList();
				for(int i=0;i < arry.Count;i++)
				{
					if(arry[i].ToString().Equals(RAW_SEP_STRING))
						continue; // don't add it the first time
					if(drarono.data.DisplayDesc.isRawDesc(ecuid,(string)arry[i]))
						rawVals.Add((string)arry[i]);
					else
						leftlist.AddItem(arry[i].ToString());
				}
				
				leftlist.AddItem(RAW_SEP_STRING);
				for(int i=0;i < rawVals.Count;i++)
				{
					leftlist.AddItem(rawVals[i].ToString());
				}
			}

			// Reselects the returned item by name; the first matching row wins.
			for(int i=0;i<leftlist.Rows.Count;i++)
			{
				if(leftlist[i,0].ToString().Equals(selected))
				{
					leftlist.Select(i,0);
					break;
				}
			}
			UpdateLists();
			leftlist.Focus();
		}//End removeBtn_Click //////////////////////////////

		// MOVE SELECTION UP /////////////////////////////////
        private void upBtn_Click(System.Object sender, System.EventArgs e) 
		{
			int rowsel = rightlist.RowSel;
			// A value below 1 covers both no selection (-1) and the top row, which cannot move up.
			if(rowsel < 1)
			{
				upBtn.Enabled = false;
				return;
			}
			
			String selected=rightlist[rowsel,0].ToString();
			
			rightlist.RemoveItem(rowsel);
			// Example: row 3 is removed and reinserted at index 2, then selected there.
			rightlist.AddItem(selected, rowsel-1);
			rightlist.Select(rowsel-1, 0);
			UpdateLists();
			rightlist.Focus();
			
		}//End upBtn_Click ///////////////////////////////////

		// MOVE SELECTION DOWN //////////////////////////////
        private void downBtn_Click(System.Object sender, System.EventArgs e) 
		{
			int rowsel = rightlist.RowSel;
			if(rowsel == -1 || rowsel > rightlist.Rows.Count-1)
			{
				downBtn.Enabled = false;
				return;
			}
			string selected=rightlist[rowsel,0].ToString();

			// The count is taken before RemoveItem shrinks the grid. If the selection was the last
			// row, the item is appended back at the end; otherwise it is inserted one index lower.
			// For example, with 4 rows and row 1 selected, the item is removed and reinserted at
			// index 2.
			int endRow=rightlist.Rows.Count;
			rightlist.RemoveItem(rowsel);
			if(rowsel == (endRow-1))
			{
				rightlist.AddItem(selected);
			}
			else
			{
				rightlist.AddItem(selected, rowsel+1);
			}
			rightlist.Select(rowsel+1, 0);
			UpdateLists();
			rightlist.Focus();
		} //End downBtn_Click /////////////////////////////

		// RENAME SELECTED ITEM /////////////////////////
		
		private void renameBtn_Click(System.Object sender, System.EventArgs e) 
		{
			String selected=(String)leftlist[leftlist.RowSel,0];
			// May return a location-name string when a descriptor needs exactly one location that
			// has an alias group. The second lookup turns that string into its AliasGroup.
			Object selItem=this.getSelectedGroupOrValue(selected);
				
			if(selItem is String)
			{
				selected=(String)selItem;
				selItem=this.getSelectedGroupOrValue(selected);
			}
			
			AliasGroup selGroup=(AliasGroup) selItem;

			if(selGroup == null)
			{
				renameBtn.Enabled=false;
				return;
			}
				
			// -1 means the selected name is not in the working TOC, so it cannot be renamed.
			int oldindex=this.workingTOC.indexOf(selected);
			if(oldindex == -1)
			{
				// it should not have been allowed as an option if there are no alternatives to display
				System.Windows.Forms.MessageBox.Show(selected+" is not contained in the current dataset.\nIt's only listed here as one of your default display items.",
					"FAILED");
				return;
			}

			// The choices are every location name tied to the group, sorted, minus those already
			// in the working TOC. The i-- after RemoveAt keeps the loop from skipping the element
			// that shifts into the freed index.
			ArrayList locList=ECUMap.getAllAssociatedLocNames(this.ecuid, selGroup);
			locList.Sort();			
			String loc=null;
			for(int i=0;i < locList.Count;i++)
			{
				loc=locList[i].ToString();
				// do not include any locs that are already in the dataset
				if(workingTOC.indexOf(loc)!=-1)
				{
					locList.RemoveAt(i);
					i--;
				}
			}

			if(aliasDialog == null)
				aliasDialog = new AliasSelectDialog();

			aliasDialog.Text="Rename: "+selected;
			aliasDialog.setHeaderLabel("Select new item name");
			aliasDialog.setListOptions(locList);
			aliasDialog.ShowDialog();
			if(aliasDialog.DialogResult != System.Windows.Forms.DialogResult.OK)		// they cancelled make no changes
				return;
			int newIdx=aliasDialog.getSelectedIndex();
			if(newIdx == -1)
				return;
			String selLoc=locList[newIdx].ToString();

			// Writes the chosen location at oldindex-1 and marks the TOC for saving when OK is
			// pressed.
			workingTOC.setValueAt(oldindex-1, selLoc);
			renameDone=true;
						
			// subInit refills the right grid from the Calcset, which changes only on OK, so
			// unsaved moves in the selected grid are discarded here.
			this.subInit();
			
			// set selection
			for(int i=0;i<leftlist.Rows.Count;i++)
			{
				if(leftlist[i,0].ToString().Equals(selLoc))
				{
					leftlist.Select(i,0);
					break;
				}
			}

			leftlist.Focus();
			UpdateLists();
		}//End renameBtn_Click ///////////////////////////

		// CHANGE PROPS OF SELECTED ITEM /////////////////////		
		private void propsBtn_Click(System.Object sender, System.EventArgs e) 
		{
			String selection=null;
			// flexgridcalledfrom is set by the grids' got-focus handlers; 2 means neither grid has
			// had focus, so nothing is edited.
			if(flexgridcalledfrom == 1)
				selection=(String)leftlist[leftlist.RowSel,0];
			else if(flexgridcalledfrom == 0)
				selection=(String)rightlist[rightlist.RowSel,0];
			else if(flexgridcalledfrom == 2)
				selection = null;
			if(selection == null)
				return;
			DisplayDesc selDesc=DisplayDesc.getDisplayDescByName(this.ecuid, selection);
			if(selDesc == null)
				return;
			PropertyDialog pdg=new PropertyDialog();
			pdg.setPropertyPanels(selDesc.getPropertyEditPanels());	
            // Any result other than Cancel counts as an edit.
            if (pdg.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                // This way we only make ONE callback if the dialog is canceled.
                propsUpdateDone = true;
            }
			pdg.Dispose();
			if (flexgridcalledfrom == 1)
				leftlist.Focus();
			else
				rightlist.Focus();
			
		}//End propsBtn_Click /////////////////////////////////

		// DO OK ACCIONS
		public void doOKUpdate()
		{
			// Resolves the selected grid's names in their displayed order to build the new
			// descriptor array for the Calcset.
			DisplayDesc[] showset=new DisplayDesc[rightlist.Rows.Count];
			for(int row=0;row < showset.Length;row++)
			{
				showset[row] = DisplayDesc.getDisplayDescByName(ecuid, rightlist[row,0].ToString());				
			}
			this.calcset.setDisplayDescs(showset);
			// check if we need to make any case changes
			if(renameDone)
			{
				renameDone=false;
				this.dataset.forceNewTOC(this.workingTOC);
			}
			this.Notifyok();
		}//End doOKUpdate ///////////////////////////
	
		// CALL CANCEL ACTION
		public void doCancelUpdate()
		{
			// If needed, save the changed values for all display blocks
			if (propsUpdateDone)
			{
				propsUpdateDone = false;
				calcset.updateAllDataBlocks();
			}
			Notifycancel();
		}

		// DO OK BUTTON //////////////////////////////////////
		private void okBtn_Click(System.Object sender, System.EventArgs e)
		{
			this.doOKUpdate();			
		}//End okBtn_Click ////////////////////////////////
	
		// DO CANCEL BUTTON //////////////////////////////////	
		private void cancelBtn_Click(System.Object sender, System.EventArgs e)
		{			
			this.doCancelUpdate();
		}//End cancelBtn_Click ////////////////////////////
		
		/// <summary>
		/// Returns null for no value or the separator, an AliasGroup when the name has one, or a
		/// location-name string when the name is a descriptor that needs exactly one location and
		/// that location has an alias group. Otherwise it returns null.
		/// </summary>
		private object getSelectedGroupOrValue(String selectedValue)
		{
			if(selectedValue == null || selectedValue.Equals(RAW_SEP_STRING))
				return null;
			AliasGroup selGroup=ECUMap.getAssociatedAliasGroup(this.ecuid, selectedValue);
			if(selGroup == null)	// then maybe it's already a locName
			{
				DisplayDesc ndd=DisplayDesc.getDisplayDescByName(this.ecuid, selectedValue);
				if(ndd != null)
				{
					String[] neededLocs=ndd.getReqLocs(this.ecuid);
					if(neededLocs.Length == 1)
					{
						selGroup=ECUMap.getAssociatedAliasGroup(this.ecuid, neededLocs[0]);
						if(selGroup != null)
							return neededLocs[0];
					}
				}
			}
			return selGroup;
		}

		
		/// <summary>
		/// Clears both grids and refills them. The right grid gets the Calcset's current
		/// descriptors. The left grid gets every valid descriptor not already on the right, non-raw
		/// names first, then the separator, then raw names. The separator is added even when there
		/// are no raw names.
		/// </summary>
		private void subInit()
		{
            System.Collections.ArrayList rawVals = new System.Collections.ArrayList();
            
            // Clear both lists before populating 
			if(leftlist.Rows.Count > 0)
			{
				leftlist.Clear();
				leftlist.Cols.Count=1;
				leftlist.Rows.Count=0;
			}

			if(rightlist.Rows.Count > 0)
			{
				rightlist.Clear();
				rightlist.Cols.Count=1;
				rightlist.Rows.Count=0;
			}
			
			// Build a key list of all DisplayDescs that have can be currently calculated
			this.validDescs=DisplayDesc.getValidDisplayDescs(this.combinedTOC);
			
			// Populate the right list first.
			DisplayDesc[] localCalcSet = calcset.getDisplayDescs();
			for(int row=0;row < localCalcSet.Length;row++)
			{
				rightlist.AddItem(localCalcSet[row].getName());
			}
			
			// Add DisplayDesc(s) to the left list that are not already in RHS list.
			for(int row = 0; row < allDescs.Length; row++) //i is the row number
			{
				if (validDescs[row] == false)
					continue;
    			bool found = false;
	    		// Descriptors are matched by name, so a descriptor already shown on the right is
	    		// never listed on the left.
	    		for (int j=0; j < localCalcSet.Length; j++)
				{
					if (allDescs[row].name == localCalcSet[j].name)
					{
						found = true;
						break;
					}
				}
				if (found) 
					continue;
				
				// put the group name or name non value formulas in the top list
				// and the raw values below
				if (allDescs[row].isRaw())
					rawVals.Add(allDescs[row].getName());
				else
    				leftlist.AddItem(allDescs[row].getName());
			}

			this.leftlist.AddItem(this.RAW_SEP_STRING);
			for(int i = 0; i < rawVals.Count; i++)
			{
				leftlist.AddItem(rawVals[i].ToString());
			}

			rightlist.Update();
			leftlist.Update();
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
			// Called from doOKUpdate after the Calcset and TOC are updated.
			foreach ( gotokbtn sub in subsok )
			{
				sub();
			}
		}
		
		public void Notifycancel()
		{
			foreach ( gotcancel sub in subscancel )
			{
				sub();
			}
		}

		/// <summary>
		/// Order matters here: ecuid comes from workingTOC and is needed to load allDescs, and
		/// subInit needs allDescs and combinedTOC. Each call also resets propsUpdateDone.
		/// </summary>
		public void initialize()
		{
			this.calcset=Calcset.getInstance();
			this.ecu=drarono.data.Environment.getECU();
			
			workingTOC=this.dataset.getTOC().getTOCCopy();
			if(ecu.isOnline())
			{
				try
				{
					combinedTOC=this.dataset.getTOC().getTOCCopy();
					combinedTOC.merge(this.dataset.getECUBaseTOC());
					combinedTOC.merge(this.dataset.getECUExtraTOC());
				}
				catch (Exception)
				{
					combinedTOC=this.workingTOC;
				}
			}
			else
			{
				combinedTOC=this.workingTOC;
			}
			
			this.ecuid=workingTOC.getECUID();

			propsUpdateDone=false;

			allDescs = DisplayDesc.getDisplayDescs(ecuid);
   
			this.Disable_Controls(false);
			
			subInit();
			UpdateLists();
		}

		private void leftlist_EnterCell(object sender, System.EventArgs e)
		{
			// BottomRow of -1 means the left grid shows no rows, so only the right selection is
			// cleared.
			if(leftlist.BottomRow == -1) {
				this.rightlist.RowSel = -1;
				return;
			}
			
			string selection=null;
            if (leftlist.RowSel >= 0 && leftlist[leftlist.RowSel, 0] != null)
			{
				// Turn off selection on the _right_ list, 
				// since both lists handle 'Remove' button.
				rightlist.RowSel = -1;
				selection = leftlist[leftlist.RowSel,0].ToString();
			}
			else
			{
				selection = null;
			}
			if(selection != null && rightlist.RowSel != -1)
				this.rightlist.RowSel=-1;

			// disable all buttons if empty table value selected
			if(selection == null || (selection.Equals(RAW_SEP_STRING)))
			{
				addBtn.Enabled = false;
				renameBtn.Enabled = false;
				propsBtn.Enabled = false;
				return;
			}

			DisplayDesc tdd=drarono.data.DisplayDesc.getDisplayDescByName(ecuid,selection.ToString());
			if(tdd != null)
				propsBtn.Enabled=tdd.hasPropertyEditPanels();
			else
				propsBtn.Enabled = false;

			// Rename is enabled only when getSelectedGroupOrValue finds an alias group or a
			// location name for the selection.
			addBtn.Enabled= leftlist.RowSel != -1;

			Object selItem=this.getSelectedGroupOrValue(selection);
			renameBtn.Enabled= selItem != null;
		}

		private void rightlist_EnterCell(object sender, System.EventArgs e)
		{
			object selection=null;
			int rowSel = rightlist.RowSel;
			if(rowSel > -1 && leftlist.RowSel != -1)
				this.leftlist.RowSel=-1;
			// Example with 3 rows: row 2 selected enables remove and up but not down; row 0
			// enables remove and down but not up.
			removeBtn.Enabled=(rowSel > -1);
			upBtn.Enabled =(rowSel > 0);
			downBtn.Enabled =(rowSel > -1 && rowSel < rightlist.Rows.Count-1);

			if(rowSel > -1)
				selection=rightlist[rowSel,0];
			if(selection != null)
			{
				DisplayDesc tdd=drarono.data.DisplayDesc.getDisplayDescByName(ecuid,selection.ToString());
				if(tdd != null)
				// enable props if this object has them
					propsBtn.Enabled=tdd.hasPropertyEditPanels();
				else
					propsBtn.Enabled = false;
			}
			else
			{
				propsBtn.Enabled = false;
			}
		}//End rightlist_EnterCell ///////////////////////////

		private void ll_gotFocus(object sender, System.EventArgs e)
		{
			// Turns off the right grid's buttons, records the left grid as the source for props,
			// then reruns EnterCell to enable the buttons that fit the selection.
			removeBtn.Enabled = false;
			upBtn.Enabled = false;
			downBtn.Enabled = false;
			flexgridcalledfrom = 1;
			leftlist_EnterCell(null,null);
		}

		private void rlgotfocus(object sender, System.EventArgs e)
		{
			// Mirrors ll_gotFocus for the right grid and clears the left selection.
			addBtn.Enabled = false;
			this.leftlist.RowSel = -1;
			flexgridcalledfrom = 0;
			renameBtn.Enabled = false;
			rightlist_EnterCell(null, null);
		}

		private void Disable_Controls(Boolean istrue)
		{
			// Passing true disables every control on the form; passing false enables them all.
			for (int i=0; i < this.Controls.Count; i++)
			{
				this.Controls[i].Enabled = !istrue;
			}
		}

		public void UpdateLists()
		{
			leftlist.Update();
			rightlist.Update();
			// Change color of Descriptors that Need user input.
			for(int i=0; i<leftlist.Rows.Count; i++)
			{
				// Rows with no descriptor, such as the separator, take the "Frozen" style; raw
				// values take "Normal". "Highlight" overrides both when the descriptor cannot be
				// calculated from workingTOC.
				DisplayDesc dd = DisplayDesc.getDisplayDescByName(ecuid,leftlist[i,0].ToString());
				
				if((dd != null) && dd.isRaw())
					leftlist.Rows[i].Style = leftlist.Styles["Normal"];
				else
				{
					leftlist.Rows[i].Style = leftlist.Styles["Frozen"];
				}
					
				if((dd != null) && !(dd.canCalculate(workingTOC)))
				{
					leftlist.Rows[i].Style = leftlist.Styles["Highlight"];
				}
			}
				
		
			for(int i=0; i < rightlist.Rows.Count; i++)
			{
				DisplayDesc dd = DisplayDesc.getDisplayDescByName(ecuid,rightlist[i,0].ToString());
				// Right rows use the left grid's style collection, so both grids share the same
				// look.
				if((dd != null) && dd.isRaw())
					rightlist.Rows[i].Style = leftlist.Styles["Normal"];
				else
					rightlist.Rows[i].Style = leftlist.Styles["Frozen"];
					

				if((dd != null) && !(dd.canCalculate(workingTOC)))
				{
					rightlist.Rows[i].Style = leftlist.Styles["Highlight"];
				}
			}
	
			leftlist.AutoSizeCol(0);
			rightlist.AutoSizeCol(0);
		 
			// After these are all done do another update
			leftlist.Update();
			rightlist.Update();

		}
	}
}
