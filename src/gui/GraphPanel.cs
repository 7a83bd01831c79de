/*
 * Shows streamed calculation data as a graph, with one row per display descriptor (checkbox,
 * current value, units) and a time slider with a time readout underneath. After turnOn registers
 * the panel with the Calcset singleton, calcsetChanged routes each event. Descriptor resets
 * rebuild the FuncDesc array and the row controls. Data events enable or disable the graph and
 * slider, and received blocks refresh the value labels. Work that touches controls is passed
 * through Invoke, and tmp_block carries a block from handleDataReceived to handle_data. Slider
 * moves and graph clicks both choose a block index that showSelected displays.
 */
namespace drarono.gui {
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	
	using drarono.event1;
	using drarono.data;
	using drarono.gui.graph;
	using Environment = drarono.data.Environment;
	
	public class GraphPanel : System.Windows.Forms.Panel, CalcsetListener {

		/// <summary>
		/// Gives the checkbox text colours, indexed by i % 7, so an eighth descriptor reuses red.
		/// </summary>
		internal static Color[] defaultColors = {Color.Red, Color.Green, Color.Blue,
			Color.Orange, Color.Magenta, Color.Yellow, Color.Cyan};
		
		Graph			GraphArea;
		Panel			DescArea;
		Panel			TrackArea;
		TrackBar		timeSlider;
		
		/// <summary>
		/// Set just before a synchronous Invoke of handle_data, so displayBlock reads the block
		/// from the current event; the next event overwrites it.
		/// </summary>
		Datablock		tmp_block;
		
		Calcset			calcset;
		Dataset			dataset;
		
		GraphCalcsetModel graphModel;
		
		DisplayDesc[]	descs;
		FuncDesc[]		graphDescs;
		
		Label[]			descLabels;
		Label[]			unitsLabels;
		CheckBox[]		nameCheckBoxes;
		Label			timeText;
		
		/// <summary>
		/// Together with updateInterval this throttles the labels: with an interval of 3, only the
		/// 3rd, 6th, 9th… DATA_RECEIVED events update them.
		/// </summary>
		int				receiveCnt = 0;
		int				updateInterval = 1;
		bool			isOnVal;
		
		/// <summary>
		/// Single.MaxValue marks "not loaded yet"; getLastXWidth replaces it with the width stored
		/// in Environment on first use.
		/// </summary>
		public float lastXWidth = Single.MaxValue;
		
		public float getLastXWidth() {
			if (this.lastXWidth == Single.MaxValue) {
				this.lastXWidth = Environment.getGraphXScale();
			}
			return this.lastXWidth;
		}
		
		/// <summary>
		/// Changes only the graph's visible width; setLastXWidth also writes a changed width back
		/// to Environment.
		/// </summary>
		public void setDisplayXWidth(float newWidth) {
		    GraphArea.setXWidth(newWidth);
		}
		public void setLastXWidth(float newWidth) {
			if (newWidth != this.lastXWidth) {
			    Environment.setGraphXScale(newWidth);
			    this.lastXWidth = newWidth;
			}
			GraphArea.setXWidth(newWidth);
		}
		
		/// <summary>
		/// TrackArea's Top is still 0 when it is copied, so the slider and the time label sit at
		/// the top of the 20-pixel strip; the strip itself is then placed at y=244, the bottom of
		/// the 265-pixel panel.
		/// </summary>
		public void CreateSlider()
		{
			TrackArea = new Panel();
			timeSlider = new TrackBar();
			TrackArea.Controls.Add(timeSlider);
			timeSlider.Top = TrackArea.Top;
			timeSlider.Height = TrackArea.Height;
			timeSlider.Width = 166;
			timeSlider.Enabled = true; 
			timeSlider.Visible = true;
			timeSlider.Left = TrackArea.Left;
			timeSlider.BackColor = Color.Silver;
			timeSlider.ValueChanged += new EventHandler(timeSlider_Changed);
			timeText = new Label();
			TrackArea.Controls.Add(timeText);
			timeText.Top = TrackArea.Top;
			timeText.Height = TrackArea.Height;
			timeText.Left = 172;
			timeText.Width = 65;
			timeText.Text = "time";
			timeText.Visible = true;
			Controls.Add(TrackArea);
			TrackArea.Left = 0;
			TrackArea.Top = 244; 
			TrackArea.Height = 20;
			TrackArea.Width = 240;
			TrackArea.BackColor = Color.Silver;
		}
		
		/// <summary>
		/// Sized from the panel's size at this point, which is still the 400×400 from
		/// InitializeComponent; updateDescsPanel resizes it later. The graph stays disabled until
		/// DATA_STARTED or DATA_CONTINUED arrives.
		/// </summary>
		public void CreateGraph() {
			graphModel = new GraphCalcsetModel();
			GraphArea = new Graph(graphModel);
			Controls.Add(GraphArea);
			GraphArea.Top = this.Top;
			GraphArea.Left = this.Left;
			GraphArea.Height = this.Height - 20;
			GraphArea.Width = this.Width;
			GraphArea.MouseDown += new MouseEventHandler(GraphArea_MouseDown);
			GraphArea.Update();
		    GraphArea.Enabled = false;
		}
		
		public void CreateDescsPanel()
		{
			DescArea = new Panel();
			DescArea.BackColor = 
			Color.SkyBlue;
			Controls.Add(DescArea);
		}
		
		/// <summary>
		/// CreateGraph must run before setGraphUpdateInterval, which writes to GraphArea.
		/// </summary>
		public GraphPanel()
		{
			InitializeComponent();
			CreateSlider();
			CreateGraph();
			CreateDescsPanel();
			
			descs = new DisplayDesc[0];
			graphDescs = new FuncDesc[0];
			descLabels = new Label[0];
			nameCheckBoxes = new CheckBox[0];
			
			Left = 0;
			Top = 0;
			Height = 265;
			Width = 240;	// PocketPC display is 240*320
			BackColor = (Color.Beige);

			calcset = Calcset.getInstance();
			dataset = Dataset.getInstance();
			this.setGraphUpdateInterval(Environment.getGraphUpdateInt());
			this.setUpdateInterval(Environment.getTextUpdateInt());
		}

        public void turnOff() {
            graphModel.turnOff();
            calcset.removeCalcsetListener(this);
            isOnVal = false;
        }

        /// <summary>
        /// Registers first, then rebuilds the descriptors and rewinds the data view so the display
        /// matches the calcset's current state.
        /// </summary>
        public void turnOn() {
            graphModel.turnOn();
            calcset.addCalcsetListener(this);
            handleDESCSReset();
			handleDataReset();
            isOnVal = true;
        }
		
		/// <summary>
		/// FuncDesc ids start at 1, matching displayBlock, which reads values[i+1] for descriptor
		/// i. IsAdjusting stays true until handleDataUpdate or handleDataReset clears it.
		/// </summary>
		private void handleDESCSReset() {
			descs = calcset.getDisplayDescs();
			int cnt = descs.Length;
			graphDescs = new FuncDesc[cnt];
			for (int i=0; i<cnt; i++) {
				graphDescs[i] = new FuncDesc(i+1);
				graphDescs[i].Min = descs[i].getMin();
				graphDescs[i].Max = descs[i].getMax();
				graphDescs[i].Prec = descs[i].getPrec();
				graphDescs[i].Displayed = descs[i].isEnabled();
			}
			
			GraphArea.IsAdjusting = true;
			GraphArea.FuncDescs = graphDescs;
			
			// Rebuilding the controls goes through Invoke so it runs on the thread that owns the
			// panel.
			this.Invoke(new EventHandler(updateDescsPanel));
		}
		
		/// <summary>
		/// Each descriptor takes a 20-pixel row above the slider strip. With 3 descriptors DescArea
		/// spans y=184 to 244 (height 60), and the graph height becomes 268-60-24 = 184.
		/// </summary>
		private void updateDescsPanel(Object o, EventArgs e)
		{
			int i;
			
			if (DescArea.Controls.Count != 0) {
				for (i=DescArea.Controls.Count-1; i>=0; i--) {
					DescArea.Controls[i].Dispose();
				}
			    DescArea.Controls.Clear();
			}     
			descLabels = new Label[descs.Length];
			unitsLabels = new Label[descs.Length];
			nameCheckBoxes = new CheckBox[descs.Length];
			
			Color[] colors = Graph.Colors;
			
			for (i=0; i<descs.Length; i++) {
				nameCheckBoxes[i] = new CheckBox();
				nameCheckBoxes[i].Text = descs[i].getName();
				nameCheckBoxes[i].ForeColor = defaultColors[i % defaultColors.Length];
				// Disabled descriptors are shown greyed and unchecked, with "-" as units.
				if (! descs[i].isEnabled()) {
					nameCheckBoxes[i].Enabled = false;
				    nameCheckBoxes[i].Checked = false;
				}
				else if (descs[i].isEnabled()) nameCheckBoxes[i].Checked = true;
				nameCheckBoxes[i].CheckStateChanged += 
					new EventHandler(CheckStateChanged);
				
				descLabels[i] = new Label();
				descLabels[i].Text = "";
				
				unitsLabels[i] = new Label();
				unitsLabels[i].Text = descs[i].getUnits();
				if (! descs[i].isEnabled()) {
					descLabels[i].Enabled = false;
					unitsLabels[i].Enabled = false;
					unitsLabels[i].Text="-";
				}
				
				DescArea.Controls.Add(nameCheckBoxes[i]);
				DescArea.Controls.Add(descLabels[i]);
				DescArea.Controls.Add(unitsLabels[i]);
			}
			
			Arrange_CheckBoxes(nameCheckBoxes);
			Arrange_Labels(descLabels, 1);
			Arrange_Labels(unitsLabels, 0);
			
			DescArea.Top = 244-descs.Length*20;
			DescArea.Left = 0;
			DescArea.Height = descs.Length*20;
			DescArea.Width = this.Width;
			
			DescArea.Visible = true;
			DescArea.Enabled = true;
			
			GraphArea.Top = 0;
			GraphArea.Left = 0;
			GraphArea.Height = 268-descs.Length*20-24;
			GraphArea.Width = this.Width;
			
			GraphArea.Refresh();
			DescArea.Refresh();
			
		}
		
		/// <summary>
		/// Rows are 20 pixels apart; the checkbox column takes x=0 to 115.
		/// </summary>
		private void Arrange_CheckBoxes(CheckBox[] boxes) {
			for (int i=0; i<boxes.Length; i++) {
				boxes[i].Top = 20*i;
				boxes[i].Left = 0;
				boxes[i].Height = 20;
				boxes[i].Width = 115;
			}
		}
		
		/// <summary>
		/// which = 1 puts labels in the value column at x=120, which = 0 puts them in the units
		/// column at x=180.
		/// </summary>
		private void Arrange_Labels(Label[] labels, int which) {
			for (int i=0; i<labels.Length; i++) {
				labels[i].Top = 20*i;
				if (which == 1) labels[i].Left = 120;
				else if (which == 0) labels[i].Left = 180;
				labels[i].Height = 20;
				labels[i].Width = 57;
			}
		}
		
        public void graph_enable() {
            GraphArea.Enabled = true;
            timeSlider.Enabled = true;
        }
        
        public void graph_disable() {
            GraphArea.Enabled = false;
            timeSlider.Enabled = false;
        }
		/// <summary>
		/// DATA_RESET redraws the selected block, while DATASET_RESET rewinds the graph and slider
		/// to the start.
		/// </summary>
		public void calcsetChanged(CalcsetEvent evnt) {
			switch (evnt.getID()) {
				case CalcsetEvent.DATA_STOPPED:
				    this.Invoke(new enableGraph(graph_disable));
				    break;
				case CalcsetEvent.DATA_LOADED:
				    this.Invoke(new enableGraph(graph_disable));
				    break;
				case CalcsetEvent.DATA_CONTINUED:
				    this.Invoke(new enableGraph(graph_enable));
				    break;
				case CalcsetEvent.DATA_STARTED:
				    this.Invoke(new enableGraph(graph_enable));
				    this.Invoke(new updateSlider(resetSlider));
				    break;
					// when calcset created or reset
				case CalcsetEvent.DESCS_RESET:
					handleDESCSReset();
					break;
				case CalcsetEvent.DATA_RESET:
				    handleDataUpdate();
					break;
				case CalcsetEvent.DATASET_RESET:
				    handleDataReset();
					break;
				case CalcsetEvent.DATA_RECEIVED:
					handleDataReceived(evnt);
					break;
			}
		}

		private delegate void enableGraph();
		private delegate void refreshGraph();
		
		/// <summary>
		/// Returns false for an index past the end of graphDescs.
		/// </summary>
		public bool isDescDisplayed(int index) {
			if ((graphDescs != null) && (index < graphDescs.Length)) {
				return graphDescs[index].Displayed;
			}
			else return false;
		}
		
		/// <summary>
		/// Clears the IsAdjusting flag set by handleDESCSReset before redrawing.
		/// </summary>
		private void handleDataUpdate() {
			if (calcset.hasData()) showSelected();
			GraphArea.IsAdjusting = false;
			GraphArea.Refresh();
		}
		
		/// <summary>
		/// Scrolls the graph back to index 0 and offset 0, and restores the stored x width.
		/// </summary>
		private void handleDataReset() {
			GraphArea.setXInd(0);
			GraphArea.setXOff(0f);
			GraphArea.setXWidth(this.getLastXWidth());
			this.Invoke(new updateSlider(resetSlider));
			GraphArea.IsAdjusting = false;
			this.Invoke(new refreshGraph(GraphArea.Refresh));
		}
		
		private void handleDataReceived(CalcsetEvent evnt) {
			// The counter is reset to 0 on each update, so it counts up to updateInterval again.
			if ((++receiveCnt % updateInterval) != 0) return;
			receiveCnt = 0;
			
			tmp_block = evnt.getDatablock();
			this.Invoke(new EventHandler(handle_data));
		}
		
		private void handle_data(Object o, EventArgs e) {
			displayBlock(tmp_block);
		}
		
		public void setUpdateInterval(int _val) {
			updateInterval = _val;
		}
		
		public int getUpdateInterval() {
			return updateInterval;
		}
		
		//GraphArea update interval(time duration between update)
		public void setGraphUpdateInterval(int val) {
		    GraphArea.UpdateInterval = val;
		}
		
		/// <summary>
		/// The slider value is used directly as an index into the calcset's data blocks. It passes
		/// 0.5 as the position argument, where resetSlider passes 0.
		/// </summary>
		protected void showSelected() {
			int ind = timeSlider.Value;
			displayBlock((Datablock)(calcset.getDatablocks()[ind]));
			GraphArea.setGraphPosition(ind, 0.5f);
			GraphArea.setMarker(ind);
		}
		
		private void blankDisplay() {
			for (int i=0; i<descLabels.Length; i++)
				descLabels[i].Text = "";
			timeText.Text = "0.00";
		}
		
		/// <summary>
		/// Blocks that are not DATA are ignored. The timestamp is divided by 1,000,000 and shown
		/// with 2 decimals, for example 2500000 gives "2.50".
		/// </summary>
		private void displayBlock(Datablock block) {
			if (block.getType() != Datablock.DATA) return;
			
			float[] values = block.getValues();
			for (int i=0; i<descLabels.Length; i++) {
				 descLabels[i].Text = descs[i].getDisplayString(values[i+1]);
				 descLabels[i].Refresh();
			}
			
			timeText.Text = Formatter.format(block.getTimestamp()/1000000.0f, 2);
			timeText.Refresh();
			block = null;
		}
		
		/// <summary>
		/// When Environment allows it, every checkbox is copied into graphDescs, not only the one
		/// that changed.
		/// </summary>
		public void CheckStateChanged(object o, EventArgs e)
		{
			if (! Environment.doCheckBoxes()) return;
			
			for (int i=0; i<nameCheckBoxes.Length; i++) {
				bool b = nameCheckBoxes[i].Checked;
				if (i < graphDescs.Length) graphDescs[i].Displayed = b;
			}
			GraphArea.Refresh();
		}
		
		/// <summary>
		/// Passes 0 and the index just before the selected block; nothing is removed when the first
		/// block is selected.
		/// </summary>
		public void deleteToStart() {
			int ind = timeSlider.Value - 1;
			if (ind < 0) return;
			dataset.removeDatablocks(0, ind);
		}
		
		/// <summary>
		/// Afterwards the slider moves to its maximum, which also fires timeSlider_Changed.
		/// </summary>
		public void deleteToEnd() {
			int ind = timeSlider.Value + 1;
			if (ind < 0) return;
			dataset.removeDatablocks(ind, -1);
			timeSlider.Value = timeSlider.Maximum;
		}
		
		private void toggleDisplayValue(String descName) {
			calcset.toggleDisplayDescByName(descName);
		}
		
		/// <summary>
		/// In the empty case, Enabled is cleared before Value is set, so timeSlider_Changed does
		/// not call showSelected on an empty block list.
		/// </summary>
		private void resetSlider() {
			if (! calcset.hasData()) {
				timeSlider.Enabled = false;
				timeSlider.Value = 0;
				timeSlider.Maximum = 0;
				blankDisplay();
				return;
			}
			ArrayList blocks = calcset.getDatablocks();
			timeSlider.Maximum = blocks.Count - 1;
			timeSlider.Value = 0;
			timeSlider.Focus();
			GraphArea.setGraphPosition(0, 0f);
		}
		
		private delegate void updateSlider();

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GraphPanel
			// 
			this.BackColor = System.Drawing.SystemColors.InfoText;
			this.Size = new System.Drawing.Size(400, 400);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Maps the click to an x distance: a click at x=60 on a 240-pixel graph is 0.25 of the
		/// width; with a visible width of 10 that gives 2.5. The first element whose x minus the
		/// offset exceeds 2.5 is selected, or lastInd if none does. The offset read at the start is
		/// restored after setGraphPosition.
		/// </summary>
		private void GraphArea_MouseDown(object sender, MouseEventArgs e) {
			if (GraphArea.Enabled) {
				float xo = GraphArea.getXOff();
				Size size = GraphArea.Size;
				float wid = GraphArea.getXWidth();
				float off = GraphArea.getXOff();
				int xind = GraphArea.getXInd();
				
				// find the corresponding block in the calcset
				// and make it the selected block
				ArrayList elems = graphModel.getElements();
				int firstInd = Graph.getFloorInd(off, elems, xind);
				int lastInd = Graph.getCeilInd(off+wid, elems, xind);
				
				float test1 = ((float) e.X) / (float) size.Width;
				double test2 = test1 * wid;
				int retInd = 0;
				
				if (firstInd < 0) return;
				bool isSet = false;
				for (int i=firstInd; i<lastInd; i++) {
					float[] floatPair = (float[])elems[i];
					float x2 = floatPair[0];
					if (x2 - off> test2) {
						retInd = i;
						isSet = true;
						break;
					}
				}
				if (! isSet) retInd = lastInd;
				
				timeSlider.Maximum = elems.Count - 1;	// the slider also spans the blocks streamed since its reset
				timeSlider.Value = retInd;
				GraphArea.setGraphPosition(retInd, 0.5f);
				GraphArea.setXOff(xo);
				GraphArea.Refresh();
			}
		}
		
		/// <summary>
		/// Ignored while the slider is disabled, which covers the resets that set its value.
		/// </summary>
		public void timeSlider_Changed(object sender, EventArgs e) {
			if (timeSlider.Enabled) showSelected();
		}
	}
}
