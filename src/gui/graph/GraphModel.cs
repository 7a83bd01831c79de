using System.Collections;
namespace drarono.gui.graph
{
	/// <summary>
	/// getElements returns an untyped ArrayList, so callers must cast each element to its real type
	/// before using it.
	/// </summary>
	public interface GraphModel
	{
		/// <summary> Gets the object encapsulating the elements of the graph. The <code>Graph</code> does not care
		/// how the elements are stored in the <code>GraphData</code>, it only
		/// cares that it can perform the operations in this interface
		/// </summary>
		/// <returns> the data in this graph model (may not be null)
		/// </returns>
		ArrayList getElements();
		
		/// <summary> This method adds the GraphDataListener from this GraphModel.
		/// 
		/// </summary>
		/// <param name="l">-    the listener (not null)
		/// </param>
		void  addGraphDataListener(GraphDataListener l);
		
		/// <summary> This method removes a GraphDataListener.
		/// 
		/// </summary>
		/// <param name="l">-    the listener (not null)
		/// </param>
		void  removeGraphDataListener(GraphDataListener l);
	}
}
