using System;
namespace drarono.gui.graph
{
	
	
	/// <summary>
	/// The event_sender argument lets one listener that is registered with several graphs tell them
	/// apart.
	/// </summary>
	public interface GraphListener
	{
		/// <summary> Notification from the <code>Graph</code> that the
		/// graph's contents have changed.
		/// </summary>
		/// <param name="e">- the description of how the <code>Graph</code> changed
		/// </param>
		void  graphChanged(System.Object event_sender, GraphEvent e);
	}
}
