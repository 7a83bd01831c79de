using System;
namespace drarono.gui.graph
{
	
	/// <summary>
	/// The event_sender argument lets one listener that is registered with several models tell them
	/// apart.
	/// </summary>
	public interface GraphDataListener
	{
		/// <summary> Notification from the <code>GraphDataModel</code> that the
		/// graph's contents have changed.
		/// </summary>
		/// <param name="event_sender">- the object sending the event
		/// </param>
		/// <param name="e">the description of the data that changed
		/// </param>
		void  graphDataChanged(System.Object event_sender, GraphDataEvent e);
	}
}
