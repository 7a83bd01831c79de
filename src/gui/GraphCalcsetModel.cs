/*
 * Keeps a list of value arrays mirroring the Calcset's datablocks for graphs, but only between
 * turnOn and turnOff. turnOn subscribes and copies the current blocks. turnOff unsubscribes and
 * empties the list. Reset events rebuild the whole list. A received block is appended and
 * announced incrementally.
 */
using System.Collections;
using System.Windows.Forms;

using drarono.gui.graph;

using Datablock = drarono.data.Datablock;
using Calcset = drarono.data.Calcset;
using CalcsetEvent = drarono.event1.CalcsetEvent;
using CalcsetListener = drarono.event1.CalcsetListener;

namespace drarono.gui
{
	class GraphCalcsetModel : AbstractGraphModel, CalcsetListener
	{
		private GraphDataEvent newDataEvent;
		private ArrayList elements;
		
		public void  turnOn()
		{
			
			Calcset.getInstance().addCalcsetListener(this);
			copyNewData();
		}
		
		public void  turnOff()
		{
			Calcset.getInstance().removeCalcsetListener(this);
			elements.Clear();
		}

		public GraphCalcsetModel()
		{
			newDataEvent = new GraphDataEvent(this, GraphDataEvent.NEW_DATA);
			elements = new ArrayList();
		}
		
		public void  calcsetChanged(CalcsetEvent evnt)
		{
			switch (evnt.getID())
			{
				
				case CalcsetEvent.DATA_STARTED: 
				case CalcsetEvent.DATA_STOPPED: 
				case CalcsetEvent.DATA_LOADED: 
				case CalcsetEvent.DATA_CONTINUED: 
				case CalcsetEvent.DESCS_RESET: 
					break;
				
				// A data reset is reported to listeners as DATA_UPDATE, whereas a dataset reset is
				// reported as DATA_RESET.
				case CalcsetEvent.DATA_RESET: 
					copyNewData();
					fireGraphDataEvent(GraphDataEvent.DATA_UPDATE);
					break;
				
				case CalcsetEvent.DATASET_RESET: 
					copyNewData();
					fireGraphDataEvent(GraphDataEvent.DATA_RESET);
					break;
				
				// The same newDataEvent object is reused for every block, with Values overwritten
				// each time. A listener holding on to it sees later values. The block is appended
				// even when notification is suppressed by isAdjusting.
				case CalcsetEvent.DATA_RECEIVED: 
					elements.Add(evnt.getDatablock().getValues());
					newDataEvent.Values = evnt.getDatablock().getValues();
					fireGraphDataChanged(newDataEvent);
					break;
				}
		}
		
		private void  copyNewData()
		{
			elements.Clear();
			IEnumerator it = Calcset.getInstance().getDatablocks().GetEnumerator();			
            while (it.MoveNext())
			{
                Datablock block = (Datablock)it.Current;
                elements.Add(block.getValues());
			}
		}
		
		/// <summary>
		/// Returns the live list, which changes as events arrive.
		/// </summary>
		public override ArrayList getElements()
		{
			return elements;
		}
	}
}
