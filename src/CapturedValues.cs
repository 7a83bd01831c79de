/*
 * Lets the user pick the values the ECU should log. A source grid lists display descriptions, and
 * a destination grid lists the sorted base locations followed by up to eight extra locations.
 * Initialize loads both location tables from the Dataset singleton, builds the index maps and
 * fills both grids. Add and Rem edit baseTOC or extraTOC in place, then rebuild the valid map and
 * the source list so that shading and button state follow the new contents. pushUpdates writes the
 * extras back and records aliases in the Environment. The OK and Cancel buttons only invoke the
 * delegates registered through Attachok and Attachcancel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace drarono
{
	/// <summary>
	/// Summary description for CapturedValues.
	/// </summary>
	public class CapturedValues : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button ok_btn;
		private System.Windows.Forms.CheckBox rawCheckBox;
		private System.Windows.Forms.Button cancel_btn;
		/// <summary>
		/// Display descriptions for the current ECU, filled by Initialize; validMap and rawMap use
		/// the same index space.
		/// </summary>
		protected drarono.data.DisplayDesc[] descs;
		/// <summary>
		/// Holds only the indices of non-raw descs, in ascending order, so it describes source rows
		/// only while rawCheckBox is unchecked.
		/// </summary>
		protected int[] sourceMap;            //maps sourceList indices -> descs indices
		/// <summary>
		/// True marks a desc already covered by the destination names; such source rows get the
		/// Frozen style and cannot be added.
		/// </summary>
		protected bool[] validMap;           //indexed by descs indices
		private System.Windows.Forms.Button resetBtn;
		private System.Windows.Forms.Button addBtn;
		private System.Windows.Forms.Button removeBtn;
		protected bool[] rawMap;			//indexed by descs indices
		/// <summary>
		/// Created on demand in doAdd, then closed, disposed and set back to null after each use.
		/// </summary>
		internal AliasSelectDialog aliasDialog=null;	//for when an Add item needs an alias resolved
		protected int ecuid = 0;

		/// <summary>
		/// A sorted copy of ecuBaseTOC holding display names; destination rows 0 to n-1 mirror it,
		/// and Add and Rem edit it in place.
		/// </summary>
		protected drarono.data.TOC baseTOC = null;
		/// <summary>
		/// Kept as read from the Dataset and handed back unchanged by pushUpdates.
		/// </summary>
		protected drarono.data.TOC ecuBaseTOC = null;
		/// <summary>
		/// Replaced by setExtraNames every time the extras change; its rows follow the base rows in
		/// destList.
		/// </summary>
		protected drarono.data.TOC extraTOC = null;

		//These are the events to notify
		internal ArrayList subsok;
		/// <summary>
		/// Both lists hold delegates that are called in the order they were attached.
		/// </summary>
		internal ArrayList subscancel;

		public C1.Win.C1FlexGrid.C1FlexGrid destList;
		public C1.Win.C1FlexGrid.C1FlexGrid sourceList;

		/// <summary>
		/// descs, the maps and the TOCs stay null until Initialize runs, so the handlers and the
		/// font updates must not run before it.
		/// </summary>
		public CapturedValues()
		{
			InitializeComponent();

			subsok = new ArrayList();
			subscancel = new ArrayList();

			show();
		}

		/// <summary>
		/// Extra rows, and base rows that baseTOC reports as aliases, get the Frozen style; these
		/// are the same rows for which destList_EnterCell enables Rem.
		/// </summary>
		public void Update_Fonts_destList()
		{
			for(int i=0;i<destList.Rows.Count; i++)
			{
				if(i>=baseTOC.getVals().Length || baseTOC.isAlias(i))
				{
					destList.Rows[i].Style = destList.Styles.Frozen;
				}
				else
				{
					destList.Rows[i].Style = destList.Styles.Normal;
				}
			}
			sourceList.AutoSizeCol(0);
			destList.AutoSizeCol(0);

		}

		public void show()
		{
			this.Show();
			this.Visible = true;
			// The form stays disabled, titled "Connecting", until a caller enables it; Update
			// repaints it right away.
			this.Enabled = false;
			this.Text = "Connecting .....";
			this.Update();
		}

		#region EventMgmt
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

		/// <summary>
		/// A subscriber must not call Remok from inside its callback, because changing an ArrayList
		/// during foreach throws.
		/// </summary>
		public void Notifyok()
		{
			foreach(gotokbtn sub in subsok) sub();
		}

		public void Notifycancel()
		{
			foreach(gotcancel sub in subscancel) sub();
		}
		#endregion

		/// <summary>
		/// Pairs entry i of the alias-stripped copy with entry i of the real-stripped copy. For
		/// each real name that AliasGroup knows for this ECU, it stores the alias, or "" when both
		/// strings are equal; names outside any group are left alone.
		/// </summary>
		private static void recordAliases(drarono.data.TOC srcTOC) {
			//record aliases in env
			drarono.data.TOC uncorrected = new drarono.data.TOC(srcTOC);
			uncorrected.stripToAlias();
			drarono.data.TOC corrected = new drarono.data.TOC(srcTOC);
			corrected.stripToReal();

			string[] uncorrectedvals = uncorrected.getVals();
			string[] correctedvals = corrected.getVals();

			for(int i=0;i<correctedvals.Length;i++)
			{
				// if its an alias save alias, else set alias to ""
				if(drarono.ecucomm.AliasGroup.getGroupByLocName(srcTOC.getECUID(),correctedvals[i]) != null)
				{
					if(uncorrectedvals[i].Equals(correctedvals[i]))
					{
						drarono.data.Environment.setLastAliasName(correctedvals[i], "");
					}
					else
						drarono.data.Environment.setLastAliasName(correctedvals[i], uncorrectedvals[i]);
				}
			}
		}

		/// <summary>
		/// The Dataset is updated first; the recorded aliases are what convertToDisplayNames reads
		/// back on the next Initialize.
		/// </summary>
		public void pushUpdates()
		{
			drarono.data.Dataset ds = drarono.data.Dataset.getInstance();
			//update dataset
			ds.setECUExtraTOC(ecuBaseTOC,extraTOC);

			recordAliases(baseTOC);
			recordAliases(extraTOC);
		}

		/// <summary>
		/// Order matters: baseTOC must exist before setExtraNames reads its length, both TOCs
		/// before updateValidMap, and descs, rawMap and sourceMap before populateSourceList.
		/// </summary>
		public void Initialize()
		{
			drarono.data.Dataset ds = drarono.data.Dataset.getInstance();
			ecuBaseTOC = ds.getECUBaseTOC();
			ecuid = ecuBaseTOC.getECUID();

			//ecu base list
			string[] baseNames = ecuBaseTOC.getValsCopy();
			// Sorting happens before the alias prefix is added, so base rows are ordered by raw
			// name.
			System.Array.Sort(baseNames);
			convertToDisplayNames(baseNames);
			baseTOC = new drarono.data.TOC(ecuid,baseNames);
			setBaseNames(baseNames);

			//ecu extra list
			string[] extraNames = ds.getECUExtraTOC().getValsCopy();
			convertToDisplayNames(extraNames);
			setExtraNames(extraNames);

			//build up maps
			descs = drarono.data.DisplayDesc.getDisplayDescs(ecuid);

			// Example: rawMap [false, true, false] gives last = 2 and sourceMap [0, 2], so source
			// row 1 maps to desc 2.
			int[] compactMap = new int[descs.Length];
			rawMap = new bool[descs.Length];
			int last = 0;
			for(int i = 0; i < descs.Length; i++){
				rawMap[i] = descs[i].isRaw();
				if(!rawMap[i]){
					compactMap[last++] = i;
				}
			}
			sourceMap = new int[last];
			System.Array.Copy(compactMap, 0, sourceMap, 0, last);

			updateValidMap();
			populateSourceList();
			Update_Fonts_destList();
		}

		/// <summary>
		/// Rewrites the array in place: a name with a remembered alias "al" becomes "al(name)". A
		/// null or empty alias leaves the name as it is.
		/// </summary>
		private void convertToDisplayNames(string[] rawNames){
			for(int i = 0; i < rawNames.Length; i++){
				string dn = data.Environment.getLastAliasName(rawNames[i]);
				if(dn != null && dn.Length > 0){
					rawNames[i] = dn + "(" + rawNames[i] + ")";
				}
			}
		}

		/// <summary>
		/// The row count comes out as descs.Length when raw is checked and sourceMap.Length
		/// otherwise, which getDescInd relies on. Any exception shows a message and can leave the
		/// grid partly filled.
		/// </summary>
		private void populateSourceList()
		{
			try
			{
				//	  if the list is not empty clear it to get ready for new items selection
				if(sourceList.Rows.Count > 0)
				{
					//clear up old bindings
					sourceList.Clear();                       //clears all data
					sourceList.Update();
					sourceList.Rows.Count=0;
					// One column is restored after the reset so that AddItem has a column to write
					// to.
					sourceList.Cols.Count=1;
				}

				//populate list
				for(int j=0; j < descs.Length; j++)
				{
					// This filter must match getDescInd, or shading and Add would use the wrong
					// desc.
					if(rawCheckBox.Checked || !rawMap[j])
					{
						sourceList.AddItem(descs[j].getName());
					}
				}
              
				//set gray for valids
				for(int k=0;k < sourceList.Rows.Count; k++)
				{
					if(validMap[getDescInd(k)])
					{ 
						//shade background
						sourceList.Rows[k].Style = sourceList.Styles.Frozen;
					}
					else
					{
                        //regular 
						sourceList.Rows[k].Style = sourceList.Styles.Normal;
					}
               
				}
				sourceList.Update();
                sourceList.AutoSizeCol(0);


			}
			catch(Exception)
			{
				System.Windows.Forms.MessageBox.Show(" Initialize error ...");
			}
		}

		/// <summary>
		/// Removes the first n rows only when at least n rows exist (on the first call the grid is
		/// empty), then inserts the names at positions 0 to n-1 ahead of any extras.
		/// </summary>
		private void setBaseNames(string[] baseNames)
		{
			if(destList.Rows.Count >= baseNames.Length)
			{
				for(int i = 0; i < baseNames.Length; i++) destList.Rows.Remove(0);
			}
			for(int i = 0; i < baseNames.Length; i++) destList.AddItem(baseNames[i],i);
	
			Update_Fonts_destList();
			
		}
		/// <summary>
		/// Sorts the caller's array in place before it becomes extraTOC, then removes one row for
		/// each row past the base count and appends the extras. Reset is enabled only when there
		/// are extras.
		/// </summary>
		private void setExtraNames(string[] extraNames){
			System.Array.Sort(extraNames);
			extraTOC = new drarono.data.TOC(ecuid,extraNames);

			if(destList.Rows.Count > baseTOC.getVals().Length)
			{
				// The count is taken before the loop because every RemoveItem shrinks Rows.Count.
				int i = destList.Rows.Count;

				for(int j = baseTOC.getVals().Length;j < i; j++)
				{
					destList.RemoveItem();
				}
			}
				//adding alias items
            //extras 
			for(int i = 0; i < extraNames.Length; i++) destList.AddItem(extraNames[i]);
			destList.Update();
			resetBtn.Enabled = extraNames.Length > 0;

			Update_Fonts_destList();
		}

		/// <summary>
		/// Base names come first, then extras, matching the destination order; the result is
		/// indexed by descs.
		/// </summary>
		private void updateValidMap()
		{
            //valid map that is based off all the destinations rows
			string[] baseNames = baseTOC.getVals();
			string[] extraNames = extraTOC.getVals();
			string[] allNames = new string[baseNames.Length + extraNames.Length];
			System.Array.Copy(baseNames, 0, allNames, 0, baseNames.Length);
			if(extraNames.Length > 0)System.Array.Copy(extraNames, 0, allNames, baseNames.Length, extraNames.Length);
			
			drarono.data.TOC tmp = new drarono.data.TOC(ecuid,allNames);
			tmp.stripToAlias();  //use descriptive names instead
			validMap = drarono.data.DisplayDesc.getValidDisplayDescs(tmp);
		}

		/// <summary>
		/// Example: with raw unchecked and sourceMap [0, 2], source row 1 gives desc 2; with raw
		/// checked, rows and descs match one to one.
		/// </summary>
		protected int getDescInd(int sourceListInd)
		{
			if(rawCheckBox.Checked) return sourceListInd;
			else return sourceMap[sourceListInd];
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CapturedValues));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.addBtn = new System.Windows.Forms.Button();
			this.rawCheckBox = new System.Windows.Forms.CheckBox();
			this.removeBtn = new System.Windows.Forms.Button();
			this.resetBtn = new System.Windows.Forms.Button();
			this.ok_btn = new System.Windows.Forms.Button();
			this.cancel_btn = new System.Windows.Forms.Button();
			this.destList = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.sourceList = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.Text = "To Display";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(128, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.Text = "ECU Will Log";
			// 
			// addBtn
			// 
			this.addBtn.Location = new System.Drawing.Point(24, 192);
			this.addBtn.Name = "addBtn";
			this.addBtn.Size = new System.Drawing.Size(64, 24);
			this.addBtn.TabIndex = 7;
			this.addBtn.Text = "Add";
			this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
			// 
			// rawCheckBox
			// 
			this.rawCheckBox.Location = new System.Drawing.Point(8, 216);
			this.rawCheckBox.Name = "rawCheckBox";
			this.rawCheckBox.Size = new System.Drawing.Size(100, 20);
			this.rawCheckBox.TabIndex = 6;
			this.rawCheckBox.Text = "Include Raw";
			this.rawCheckBox.CheckStateChanged += new System.EventHandler(this.rawCheckBox_CheckStateChanged);
			// 
			// removeBtn
			// 
			this.removeBtn.Location = new System.Drawing.Point(120, 192);
			this.removeBtn.Name = "removeBtn";
			this.removeBtn.Size = new System.Drawing.Size(56, 24);
			this.removeBtn.TabIndex = 5;
			this.removeBtn.Text = "Rem";
			this.removeBtn.Click += new System.EventHandler(this.remove_btn_Click);
			// 
			// resetBtn
			// 
			this.resetBtn.Location = new System.Drawing.Point(184, 192);
			this.resetBtn.Name = "resetBtn";
			this.resetBtn.Size = new System.Drawing.Size(56, 24);
			this.resetBtn.TabIndex = 4;
			this.resetBtn.Text = "Reset";
			this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
			// 
			// ok_btn
			// 
			this.ok_btn.Location = new System.Drawing.Point(8, 240);
			this.ok_btn.Name = "ok_btn";
			this.ok_btn.Size = new System.Drawing.Size(80, 32);
			this.ok_btn.TabIndex = 3;
			this.ok_btn.Text = "OK";
			this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
			// 
			// cancel_btn
			// 
			this.cancel_btn.Location = new System.Drawing.Point(144, 240);
			this.cancel_btn.Name = "cancel_btn";
			this.cancel_btn.Size = new System.Drawing.Size(80, 32);
			this.cancel_btn.TabIndex = 2;
			this.cancel_btn.Text = "Cancel";
			this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
			// 
			// destList
			// 
			this.destList.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.destList.AllowEditing = false;
			this.destList.Location = new System.Drawing.Point(128, 40);
			this.destList.Name = "destList";
			this.destList.Rows.Count = 0;
			this.destList.Rows.Fixed = 0;
			this.destList.Cols.Fixed = 0;
			this.destList.Cols.Count = 1;
			this.destList.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this.destList.ShowSort = false;
			this.destList.Size = new System.Drawing.Size(104, 144);
			this.destList.StyleInfo = resources.GetString("destList.StyleInfo");
            this.destList.SupportInfo = "}y+8kJSg{@)y<itZXBz*,e#$VC|pJ";
			this.destList.TabIndex = 1;
			this.destList.EnterCell += new System.EventHandler(this.destList_EnterCell);
			// 
			// sourceList
			// 
			this.sourceList.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.sourceList.AllowEditing = false;
			this.sourceList.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
			this.sourceList.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.sourceList.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Always;
			this.sourceList.Location = new System.Drawing.Point(8, 40);
			this.sourceList.Name = "sourceList";
			this.sourceList.Rows.Count = 0;
			this.sourceList.Rows.Fixed = 0;
			this.sourceList.Cols.Fixed = 0;
			this.sourceList.Cols.Count = 1;
			this.sourceList.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this.sourceList.ShowSort = false;
			this.sourceList.Size = new System.Drawing.Size(112, 144);
			this.sourceList.StyleInfo = resources.GetString("sourceList.StyleInfo");
            this.sourceList.SupportInfo = "}c!sypLkv*A\\^ZyezxVpRW;axF&5=";
			this.sourceList.TabIndex = 0;
			this.sourceList.EnterCell += new System.EventHandler(this.sourceList_EnterCell);
			// 
			// CapturedValues
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.ClientSize = new System.Drawing.Size(240, 287);
			this.ControlBox = false;
			this.Controls.Add(this.sourceList);
			this.Controls.Add(this.destList);
			this.Controls.Add(this.cancel_btn);
			this.Controls.Add(this.ok_btn);
			this.Controls.Add(this.resetBtn);
			this.Controls.Add(this.removeBtn);
			this.Controls.Add(this.rawCheckBox);
			this.Controls.Add(this.addBtn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "CapturedValues";
			this.Text = "CapturedValues";
			this.ResumeLayout(false);

		}
		#endregion
		#region EventHandlers
		private void rawCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			populateSourceList();
		}

		private void resetBtn_Click(object sender, System.EventArgs e)
		{
			// Clears only the extras; alias choices on base rows stay.
			setExtraNames(new string[0]);
			updateValidMap();
			populateSourceList();
		}

		private void remove_btn_Click(object sender, System.EventArgs e)
		{

			doRemove();
			//update items
			Update_Fonts_destList();
			sourceList.Update();
			destList.Update();

			//disable remove button
			removeBtn.Enabled = false;
		}

		private void addBtn_Click(object sender, System.EventArgs e)
		{
		
			doAdd();
			//update items
			Update_Fonts_destList();
			sourceList.Update();
			destList.Update();

			//disable add button
			addBtn.Enabled = false;
		}
		/// <summary>
		/// Takes the required locations of the selected desc and drops those already present as
		/// alias names. It stops with a message if any remaining location is logged under a real
		/// name. Aliased locations are then resolved through the dialog. Locations that match a
		/// base entry replace it, and the rest are appended to the extras when the total stays at
		/// eight or fewer.
		/// </summary>
		private void doAdd()
		{
			int select = sourceList.RowSel;
			int index = getDescInd(select);
			string[] reqLocs = descs[index].getReqLocs(ecuid);

			//If an alias exists from current crop, need to ensure it's unique
			ArrayList rsrcs = new ArrayList();
			drarono.data.TOC tmp = new drarono.data.TOC(extraTOC);
			tmp.stripToAlias();  	//ignore any real names
			drarono.data.TOC tmp2 = new drarono.data.TOC(baseTOC);
			tmp2.stripToAlias();  
			
			
			for(int j = 0; j < reqLocs.Length; j++){
				// A location is kept only when neither table's alias-stripped copy contains it.
				if(tmp2.indexOf(reqLocs[j]) == -1 && tmp.indexOf(reqLocs[j]) == -1) rsrcs.Add(reqLocs[j]);
			}

			// check for real values
			tmp =  new drarono.data.TOC(extraTOC);
			tmp.stripToReal();
			tmp2 = new drarono.data.TOC(baseTOC);
			tmp2.stripToReal(); 


			for(int j = 0; j < rsrcs.Count; j++){
				int h = tmp2.indexOf((string)rsrcs[j]);
				int tmIndex = tmp.indexOf((string)rsrcs[j]);
				if(h != -1 || tmIndex != -1)
				{
					 string matchLoc = "<unknown>";
					if(h != -1)
					{
						//get alias for this loc, base
						drarono.data.TOC atmp = new drarono.data.TOC(baseTOC);
						atmp.stripToAlias();
						// indexOf is used as one-based here: a hit is converted with - 1 before
						// indexing getVals, and -1 means not found.
						matchLoc = atmp.getVals()[h - 1];
					}
					else
					{
						//get alias for this loc , extras
						drarono.data.TOC atmp = new drarono.data.TOC(extraTOC);
						atmp.stripToAlias();
						matchLoc = atmp.getVals()[tmIndex - 1];   
					}
					
					System.Windows.Forms.MessageBox.Show(rsrcs[j].ToString() + " is already being logged as " + matchLoc + "!","FAILED");
					return;

				}
			}
           
			//need to for any found aliases
			for(int j = 0; j < rsrcs.Count;j++){
				//only query alias using trimmed name
				drarono.ecucomm.ECULocation loc = drarono.ecucomm.ECUMap.getLocByName(ecuid,rsrcs[j].ToString());
				if(loc.isAlias()){
					drarono.ecucomm.AliasGroup group = ((drarono.ecucomm.ECULocationAlias)loc).getAliasGroup();
					//remove any pre-selected items before we display
					System.Collections.ArrayList aliasOptions = (System.Collections.ArrayList)group.getEntryList(ecuid).Clone();
					removeLoggedAliases(aliasOptions,extraTOC);
					removeLoggedAliases(aliasOptions,baseTOC);
					if(aliasOptions.Count == 0){
						System.Windows.Forms.MessageBox.Show("No additional inputs available for this item","FAILED");
						return;
					}
						
											
					if(aliasDialog == null){
						aliasDialog = new AliasSelectDialog();
					}
					aliasDialog.setHeaderLabel(((string)rsrcs[j]));
					System.Collections.ArrayList displayList = new System.Collections.ArrayList();
					for(int i = 0; i < aliasOptions.Count;i++){
						drarono.ecucomm.AliasGroup.Entry entry = (drarono.ecucomm.AliasGroup.Entry)aliasOptions[i];
						displayList.Add(entry.getLocName() + " - " + entry.getLocDesc());
					}
					aliasDialog.setListOptions(displayList);
                    //setting the enabled flag so that focus can be shown during this (modal) dialog; ShowDialog makes it visible
					aliasDialog.Enabled = true; 
					// On OK the location becomes "name(chosen loc)"; on cancel it keeps its plain
					// name and processing goes on.
					if(aliasDialog.ShowDialog() == DialogResult.OK){
						int index2 = aliasDialog.getSelectedIndex();
						aliasDialog.Close();
						aliasDialog.Dispose();
						this.Update();
						aliasDialog = null;
						// index2 indexes aliasOptions, because displayList was built in the same
						// order.
						rsrcs[j] = rsrcs[j].ToString() + "(" + ((drarono.ecucomm.AliasGroup.Entry)aliasOptions[index2]).getLocName() + ")";
					}
					else{
						aliasDialog.Close();
						aliasDialog.Dispose();
						this.Update();
						aliasDialog = null;    
					}
				}//end alias logic
				else{
					//for real items, no logic needed...can't collide by requirement
				}
			}//end for j

			//BASE items, they used to be in extra, move them over here

				for(int j = 0; j < rsrcs.Count; j++){
					string rsrc = drarono.data.TOC.stripToReal((string)rsrcs[j]);
					int i;
					// A match replaces the base entry at i - 1 and is removed from rsrcs; j steps
					// back so the next element is not skipped.
					if((i = baseTOC.indexOf(rsrc)) != -1){
						baseTOC.setValueAt(i - 1,(string)rsrcs[j]);
						rsrcs.RemoveAt(j);
						j--;
					}

					// update the display if the Add button was pressed
					string[] t1 = baseTOC.getVals();            

					// Runs on every pass, even when nothing matched, and rebuilds the base rows
					// each time.
					setBaseNames(t1);

				}//end for j
			
			if(rsrcs.Count > 0){         //adjust extra items and add them there
				//extras refinement to test for count exceeding max
				string[] t2 = extraTOC.getVals();
				// The limit of eight extras is also checked in sourceList_EnterCell. Example: 6
				// extras plus 3 new is 9, so nothing is appended, but base replacements made above
				// remain.
				if(rsrcs.Count + t2.Length <= 8){
					string[] ts = new string[t2.Length + rsrcs.Count];
					System.Array.Copy(t2, 0, ts, 0, t2.Length);
					System.Array.Copy(rsrcs.ToArray(), 0, ts, t2.Length, rsrcs.Count);
					setExtraNames(ts);
				}				
				else{
					System.Windows.Forms.MessageBox.Show("Adding this element would exceed buffer limit","FAILED");
					return;
				}
			}
			updateValidMap();
			populateSourceList();
			// Restores the source selection that the rebuild cleared.
			sourceList.RowSel = select;
		}
        /// <summary>
        /// Drops each option whose location name appears among the real names but not among the
        /// alias names of toc. i advances only when nothing was removed.
        /// </summary>
        private static void removeLoggedAliases(System.Collections.ArrayList aliasOptions,drarono.data.TOC toc)
		{
			//remove any from current toc that will interfere
			drarono.data.TOC c = new data.TOC(toc);
			c.stripToReal();
			drarono.data.TOC a = new data.TOC(toc);
			a.stripToAlias();
			int i = 0;
			while(i < aliasOptions.Count){
				drarono.ecucomm.AliasGroup.Entry entry = (drarono.ecucomm.AliasGroup.Entry)aliasOptions[i];
				if(c.indexOf(entry.getLocName()) != -1 && a.indexOf(entry.getLocName()) == -1){
					aliasOptions.RemoveAt(i);
				}
				else i++;
			}

		}
		/// <summary>
		/// On a base row the value is reduced to its real part, so the row stays but loses its
		/// alias; on an extra row the element is removed.
		/// </summary>
		private void doRemove(){
			string[] ts = extraTOC.getVals();
			int index = destList.RowSel;

			if(index < baseTOC.getVals().Length){
				//base is being handled
				baseTOC.setValueAt(index,drarono.data.TOC.stripToReal(baseTOC.getVals()[index]));
				//update numbers
				setBaseNames(baseTOC.getVals());
			}
			else{
				//extras are being handled
				//removing last item in the list, set string array to empty

				string[] tstmp;
				// With one or no extras the list is cleared without the bounds check below.
				if(ts.Length == 1 || ts.Length == 0)
					tstmp = new string[0];
				else{
					tstmp = new string[ts.Length - 1];

					// Example: base length 5 and extras [a, b, c]; row 6 gives index 1 and tstmp
					// [a, c].
					index -= baseTOC.getVals().Length;
					//index cannot be less than 0
					if(index < 0 || index >= ts.Length)return;

					//check for pre item
					if(index > 0)
						System.Array.Copy(ts,0,tstmp,0,index);
					if(index < ts.Length-1)
						//check for post item
						System.Array.Copy(ts,index + 1,tstmp,index,ts.Length - index -1);  
				}
				setExtraNames(tstmp);
			}
			updateValidMap();
			populateSourceList();
		}

		private void ok_btn_Click(object sender, System.EventArgs e)
		{
			Notifyok();
		}

		private void cancel_btn_Click(object sender, System.EventArgs e)
		{
			Notifycancel();
		}
		
		//scrolling in source list
		private void sourceList_EnterCell(object sender, System.EventArgs e)
		{
			
			int selIndex = sourceList.RowSel;
			bool newState;
			if(selIndex < 0) newState = false;
			else
			{
				int descInd = getDescInd(selIndex);
								
				// Add is enabled only for a desc not yet covered while fewer than eight extras
				// exist.
				if(!validMap[descInd] && extraTOC.getVals().Length<8) newState = true;
				else newState =false;
				
			}

			if(addBtn.Enabled != newState) addBtn.Enabled = newState;
		}

		//scrolling in selected list
		private void destList_EnterCell(object sender, System.EventArgs e)
		{
			int selIndex = destList.RowSel;
			if(selIndex < 0) removeBtn.Enabled = false;
			else if(selIndex >= baseTOC.getVals().Length || baseTOC.isAlias(selIndex)) removeBtn.Enabled = true;
			else removeBtn.Enabled = false;
			
		}

        // to update the color for the available items which have been selected 
		public void updatefonts_slist()
		{
			// Repeats the shading from populateSourceList without rebuilding the rows.
			for(int k=0;k < sourceList.Rows.Count; k++)
			{
				if(validMap[getDescInd(k)])
				{ 
					//shade background
					sourceList.Rows[k].Style = sourceList.Styles.Frozen;
				}
				else
				{
					//regular 
					sourceList.Rows[k].Style =sourceList.Styles.Normal;
				}
               
			}
			sourceList.Update();
		}
		#endregion
 
	}
}
