using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
namespace drarono.gui.graph
{
	
	/// <summary>
	/// Plots each displayed FuncDesc against column xInd of the model's float arrays, over the x
	/// window from xOff to xOff + xWidth.
	/// </summary>
	public class Graph:Panel, GraphDataListener {
		/// <summary> Sets the background color of the graph
		/// 
		/// </summary>
		virtual public Color GraphBackground {
			set
			{
				lock (this)
				{
					BgColor = value;
					
					//make the marker can contrast with bg
					int col = BgColor.ToArgb() & 0xffffff;
					col = col ^ 0xffffff;
					MarkerColor = Color.FromArgb(255, Color.FromArgb(col));
				}
			}
			
		}
		/// <summary> setter for property penWidth.
		/// sets the width of the pen stroke
		/// </summary>
		virtual public int PenWidth {
			set
			{
				lock (this)
				{
					penStroke = new System.Drawing.Pen(Color.Black, value);
				}
			}
		}
		/// <summary> setter for property funcDesc.
		/// </summary>
		virtual public drarono.gui.graph.FuncDesc[] FuncDescs {
			set
			{
				lock (this)
				{
					funcDescs = value;
					// While adjusting, listeners are not told of the change.
					if (!isAdjusting)
						fireGraphEvent(GraphEvent.AXIS_UPDATE);
				}
			}
			
		}
		/// <summary> Enables or disables graphing of markers
		/// </summary>
		virtual public bool MarkerOn {
			set
			{
				markerOn = value;
			}
		}
		virtual public int XIndWidth {
			get
			{
				return xIndWidth;
			}
		}
		/// <returns> Returns the colors for the lines that are not black
		/// </returns>
		public static System.Drawing.Color[] Colors {
			get
			{
				return defaultColors;
			}
		}
		/// <summary> Sets the isAdjusting.
		/// </summary>
		virtual public bool IsAdjusting {
			set
			{
				isAdjusting = value;
			}
			
		}
		/// <summary> getter and setter for property updateInterval.</summary>
		virtual public int UpdateInterval {
			get
			{
				return updateInterval;
			}
			
			set
			{
				updateInterval = value;
			}
			
		}
		//Paint and Plotting properties
		internal System.Drawing.Pen penStroke;
		
		internal float markerPos;
		
		//X values
		private int xInd = 0;
		
		private bool isAdjusting = false;
		
		internal GraphModel model;
		
		//background color
		internal System.Drawing.Color bgColor = Color.Black;
		//color of the markers
		internal System.Drawing.Color markerColor = Color.White;
		
		//the singleStroke is used to compare against the selected pen width so it
		//can be set to the PenJ2d before paint
		internal System.Drawing.Pen singleStroke = new System.Drawing.Pen(Color.Black, 1.0f);
		
		internal bool markerOn = false;
		
		//graph position
		private float xOff = 0.0f;
		
		private float xWidth = 1.0f;
		
		private int xIndWidth = 0;
		
		private FuncDesc[] funcDescs = new FuncDesc[0];
		
		//receive count
		internal int receiveCount = 0;
		
		//update frequency
		internal int updateInterval = 1;
		
		internal System.Collections.ArrayList listenerList = new System.Collections.ArrayList();
		private void  InitBlock()
		{
			penStroke = singleStroke;
		}
		public Graph()
		{
			InitBlock();
		}
		public Graph(GraphModel _model)
		{
			InitBlock();
			model = _model;
			model.addGraphDataListener(this);
			this.BackColor = Color.Black;
		}
		internal virtual System.Drawing.Color BgColor
		{
			get
			{
				return bgColor;
			}
			
			set
			{
				bgColor = value;
			}
			
		}
		internal virtual System.Drawing.Color MarkerColor
		{
			get
			{
				return markerColor;
			}
			
			set
			{
				markerColor = value;
			}
			
		}
		
		//////////////////// Start PAINTING DATA //////////////////////////
		
		/// <summary> Paints the data onto a Graphics object</summary>
		protected override void  OnPaint(System.Windows.Forms.PaintEventArgs g_EventArg)
		{
			base.OnPaint(g_EventArg);
			System.Drawing.Graphics g = null;
			if (g_EventArg != null)
				g = g_EventArg.Graphics;
			
			// While adjusting, not even the background is drawn.
			if (isAdjusting)
				return ;
			
			System.Drawing.Size dim = this.Size;
			
			//put a background color down
			SupportClass.GraphicsManager.manager.SetColor(g, BgColor);
			g.FillRectangle(SupportClass.GraphicsManager.manager.GetPaint(g), 0, 0, dim.Width, dim.Height);
			
			//check if model is valid
			ArrayList values = model.getElements();
			if (values.Count == 0)
				return ;
			
			//get the valid indices to draw
			int floorInd = getFloorInd(xOff, values, xInd);
			int ceilInd = getCeilInd(xOff + xWidth, values, xInd);
			
			//record the number of points we drew in X
			int numPointsDrawn = (ceilInd - floorInd) + 1;
			// xIndWidth counts the points in the window before the clamp below.
			xIndWidth = numPointsDrawn;
			
			if (numPointsDrawn > values.Count)
				numPointsDrawn = values.Count;
			if (numPointsDrawn < 2)	// a line needs two points
				return ;
			
			//array to hold all the lines and points to be drawn
			int[] xDrawingSpot = new int[numPointsDrawn];
			int[] yDrawingSpot = new int[numPointsDrawn];
			float[][] allValues = new float[numPointsDrawn][];
			
			// For example, 240 pixels over an x width of 10 gives 24 pixels per unit.
			float pixelPerUnitX = dim.Width / xWidth;
			
			//if marker is on, scale its postion and draw
			if (markerOn && markerPos >= xOff && markerPos <= xOff + xWidth)
			{
				SupportClass.GraphicsManager.manager.SetColor(g, MarkerColor);
				int elemDrawn = (int) ((markerPos - xOff) * pixelPerUnitX);
				g.DrawLine(SupportClass.GraphicsManager.manager.GetPen(g), elemDrawn, 0, elemDrawn, dim.Height);
			}
			
			//initialize all x spots grabbed from the funcDesc "0" spot.
			//Initialize allValues
			int valueInd = floorInd;
			for (int i = 0; i < numPointsDrawn; i++, valueInd++)
			{
				allValues[i] = (float[]) values[valueInd];
				// x positions come from column xInd, measured from xOff.
				xDrawingSpot[i] = (int) ((allValues[i][xInd] - xOff) * pixelPerUnitX);
			}
			
			if (g != null && penStroke != singleStroke)
			{
				//since it is not the default one, set the pen before we draw anything
				SupportClass.GraphicsManager.manager.SetPen(g, penStroke);//penJ2d
			}
			
			
			//iterate over all the desc nodes and draw the funcs
			for (int f = 0; f < funcDescs.Length; f++)
			{
				FuncDesc func = funcDescs[f];
				if (!func.displayed)
					continue;
				
				float range = func.max - func.min;
				// y is flipped so that min sits at the bottom. For example, with min 0, max 100
				// and height 200, a value of 25 lands at y 150.
				float pixelPerUnitY = dim.Height / range;
				// A func is skipped when its column lies past the array length; only the first
				// point is tested.
				int myInd = func.ind;
				
				//skip the func if its index is beyond the values
				if (allValues[0].Length <= myInd)
					continue ;
				
				//scale the y vals and get the f values into the proper x vals
				for (int i = 0; i < numPointsDrawn; i++)
				{
					yDrawingSpot[i] = dim.Height - (int) ((allValues[i][myInd] - func.min) * pixelPerUnitY);
				}
				
				//draw the func
				//use the default color for this func's position
				SupportClass.GraphicsManager.manager.SetColor(g, defaultColors[f % defaultColors.Length]);
				g.DrawLines(SupportClass.GraphicsManager.manager.GetPen(g), SupportClass.GetPoints(xDrawingSpot, yDrawingSpot, xDrawingSpot.Length));
			}
			
			//////////////////// End PAINTING DATA //////////////////////////
		}
		
		/// <summary> sets the graph position with preset numbers</summary>
		/// <param name="index">the index of the values arraylist to use
		/// </param>
		/// <param name="position">  the final position
		/// </param>
		public virtual void  setGraphPosition(int index, float position)
		{
			lock (this)
			{
				int size = model.getElements().Count;
				// At least two points are needed to position; with fewer, the offset stays as it
				// is.
				if (size < 2)
					return ;
				
				float posVal = getXVal(index);
				setGraphPosition(posVal, position);
			}
		}
		
		/// <summary> sets the graph position with preset numbers</summary>
		/// <param name="posVal">the x value to position at
		/// </param>
		/// <param name="position">  the final position
		/// </param>
		public virtual void  setGraphPosition(float posVal, float position)
		{
			lock (this)
			{
				// position 0 puts posVal at the left edge, 0.5 at the centre and 1 at the right.
				// For example, posVal 30, width 10 and 0.5 give offset 25.
				float val = posVal - (xWidth * position);
				
				setXOff(val);
			}
		}
		
		/// <summary> Shows the marker at the x value index</summary>
		public virtual void  setMarker(int index)
		{
			lock (this)
			{
				setMarker(getXVal(index));
			}
		}
		
		/// <summary> Sets the marker at the x value and refreshes</summary>
		public virtual void  setMarker(float _markerPos)
		{
			lock (this)
			{
				markerPos = _markerPos;
				markerOn = true;
				// The repaint goes through Invoke, so it runs on the UI thread.
				Invoke(new System.EventHandler(this.Refresh_it));
			}
		}
		
		/// <returns> the x value at the index given
		/// </returns>
		public virtual float getXVal(int index)
		{
			return ((float[]) model.getElements()[index])[xInd];
		}
		public virtual void  setXInd(int _xInd)
		{
			lock (this)
			{
				xInd = _xInd;
				if (!isAdjusting)
					fireGraphEvent(GraphEvent.AXIS_UPDATE);
			}
		}
		
		public virtual int getXInd()
		{
			return xInd;
		}
		public virtual void  setXOff(float newXOff)
		{
			lock (this)
			{
				int size = model.getElements().Count;
				// The window is kept inside the data: never before the first x and never past the
				// last. For example, with x from 0 to 50 and width 10, a request of 45 gives 40.
				// Data narrower than the width starts at the first x.
				if (size > 0)
				{
					//check if we exceeded the boundaries
					if (newXOff < getXVal(0))
						newXOff = getXVal(0);
					else if (newXOff + xWidth > getXVal(size - 1))
					{
						newXOff = getXVal(size - 1) - xWidth;
						if (newXOff < getXVal(0))
							newXOff = getXVal(0);
					}
				}
				
				xOff = newXOff;
				if (!isAdjusting)
					fireGraphEvent(GraphEvent.BOUNDS_UPDATE);
			}
		}
		
		public virtual float getXOff()
		{
			return xOff;
		}
		public virtual void  setXWidth(float _xWidth)
		{
			lock (this)
			{
				xWidth = _xWidth;
				// With the marker on, the view is centred on it again at the new width.
				if (markerOn)
					setGraphPosition(markerPos, 0.5f);
				
				if (!isAdjusting)
					fireGraphEvent(GraphEvent.BOUNDS_UPDATE);
			}
		}
		
		public virtual float getXWidth()
		{
			return xWidth;
		}
		
		public virtual void  addGraphListener(GraphListener l)
		{
			listenerList.Add(l);
		}
		
		public virtual void  removeGraphListener(GraphListener l)
		{
			listenerList.Remove(l);
		}
		
		/// <summary> finds the values index which is one less than the one that has a value >= the searchVal
		/// 
		/// </summary>
		public static int getFloorInd(float searchVal, ArrayList values, int indx)
		{
			int ind = getCeilInd(searchVal, values, indx);
			// One point back, so the line enters from the left edge; index 0 stays 0.
			return ind == 0?ind:ind - 1;
		}
		
		/// <summary> finds the values index that has a value >= the searchVal
		/// 
		/// </summary>
		public static int getCeilInd(float searchVal, ArrayList values, int indx)
		{
			// A linear scan for the first x strictly above searchVal, with x expected to rise with
			// the index. If no x is above it, the last index is returned; an empty list gives -1,
			// which getFloorInd turns into -2.
			int size = values.Count;
			for (int i = 0; i < size; i++)
			{
				float[] vals = (float[]) values[i];
				if (vals[indx] > searchVal)
					return i;
			}
			return values.Count - 1;
		}
		
		//mandatory method of GraphDataListener interface
		public virtual void  graphDataChanged(System.Object event_sender, GraphDataEvent e)
		{
			//turn off the marker
			if (e.ID == GraphDataEvent.DATA_RESET)
			{
				// The marker is turned off after a data reset, so an old position is not drawn.
				markerOn = false;
			}
			
			//if new data was added refresh every updateInterval new entries
			if (e.ID == GraphDataEvent.NEW_DATA)
			{
				receiveCount++;
				
				//update the graph with the default update frequency
				if (receiveCount % updateInterval == 0)
				{
					receiveCount = 0;
					//set the position to the max
					setGraphPosition(model.getElements().Count - 1, 1.0f);
					Invoke(new System.EventHandler(this.Refresh_it));
				}
			}
			else
				Invoke(new System.EventHandler(this.Refresh_it));
		}
		
		public void  Refresh_it(System.Object o, System.EventArgs e)
		{
			this.Refresh();
		}
		
		protected internal virtual void  fireGraphEvent(int id)
		{
			fireGraphChanged(new GraphEvent(this, id));
		}
		
		protected internal virtual void  fireGraphChanged(GraphEvent e)
		{
			// The walk goes backwards, and entries that are not a GraphListener are skipped.
			for (int i = listenerList.Count - 1; i >= 0; i--)
			{
				GraphListener listener = listenerList[i] as GraphListener;
				if (listener != null)
					listener.graphChanged(this, e);
			}
		}
		
		/// <summary> Default colors used to draw additional funcs
		/// </summary>
		internal static System.Drawing.Color[] defaultColors = new System.Drawing.Color[]{Color.Red, Color.Green, Color.Blue, Color.Orange, Color.Magenta, Color.Yellow, Color.Cyan};
	}
	//end Graph
}
