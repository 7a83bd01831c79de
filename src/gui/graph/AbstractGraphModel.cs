/*
 * Stores graph-data listeners and notifies them in the order they were added. While IsAdjusting is
 * true, both fire methods return immediately, so changes made then are dropped rather than queued.
 */
using System.Collections;

namespace drarono.gui.graph
{
	/// <summary>Base graph model that keeps its listeners and notifies them of data changes.</summary>
	public abstract class AbstractGraphModel : GraphModel
	{
		internal bool isAdjusting;
		internal ArrayList listenerList = new ArrayList();

		public abstract ArrayList getElements();

		public virtual bool IsAdjusting
		{
			set
			{
				isAdjusting = value;
			}
		}

		public virtual void addGraphDataListener(GraphDataListener l)
		{
			listenerList.Add(l);
		}

		public virtual void removeGraphDataListener(GraphDataListener l)
		{
			listenerList.Remove(l);
		}

		protected internal virtual void fireGraphDataEvent(int id)
		{
			if (isAdjusting)
				return;
			fireGraphDataChanged(new GraphDataEvent(this, id));
		}

		protected internal virtual void fireGraphDataChanged(GraphDataEvent e)
		{
			if (isAdjusting)
				return;
			// A listener added twice is called twice. Remove drops only its first occurrence.
			for (int i = 0; i < listenerList.Count; i++)
			{
				((GraphDataListener) listenerList[i]).graphDataChanged(this, e);
			}
		}
	}
}
