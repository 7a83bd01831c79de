/*
 * Graph model keeping float arrays in a synchronized list; addElement appends and notifies
 * listeners through one reused GraphDataEvent.
 */
using System.Collections;
namespace drarono.gui.graph
{
	public class DefaultGraphModel:AbstractGraphModel
	{
		override public ArrayList getElements()
		{
			return elements;
		}
		private System.Collections.ArrayList elements = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		private GraphDataEvent newDataEvent;
		
		public DefaultGraphModel():base()
		{
			newDataEvent = new GraphDataEvent(this, GraphDataEvent.NEW_DATA);
		}
		
		public virtual void  addElement(float[] array)
		{
			lock (this)
			{
				elements.Add(array);
				// The same event instance is reused, so any listener keeping it sees only the
				// latest array.
				newDataEvent.Values = array;
				fireGraphDataChanged(newDataEvent);
			}
		}
	}
}
