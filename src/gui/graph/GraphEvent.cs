/*
 * Event data carrying an integer kind, such as BOUNDS_UPDATE or AXIS_UPDATE, fixed at
 * construction.
 */
using System;

namespace drarono.gui.graph
{
	/// <summary>Base class for graph events.</summary>
	public class GraphEvent : EventArgs
	{
		public const int BOUNDS_UPDATE = 0;
		public const int AXIS_UPDATE = 1;
		private int id;
		public GraphEvent(System.Object source, int _id)
		{
			id = _id;
		}
	}
}
