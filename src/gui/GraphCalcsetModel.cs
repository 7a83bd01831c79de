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
			newDataEvent = new GraphDataEvent(this, 0);
			elements = new ArrayList();
		}
		
		public void  calcsetChanged(CalcsetEvent evnt)
		{
			switch (evnt.getID())
			{
				
				case 1: 
				case 2: 
				case 3: 
				case 4: 
				case 5: 
					break;
				
				case 7: 
					copyNewData();
					fireGraphDataEvent(1);
					break;
				
				case 6: 
					copyNewData();
					fireGraphDataEvent(2);
					break;
				
				case 8: 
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
		
		public override ArrayList getElements()
		{
			return elements;
		}
	}
}
