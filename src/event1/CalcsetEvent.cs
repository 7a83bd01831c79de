/*
 * Carries a Calcset change as event data: an int code from the constants below, and, for
 * DATA_RECEIVED, the datablock that arrived.
 */
using drarono.data;

namespace drarono.event1
{
	/// <summary>A Calcset change, passed on from the Dataset or fired when the display list changes.</summary>
	public class CalcsetEvent : System.EventArgs
	{
		public const int DATA_STARTED = 1;
		public const int DATA_STOPPED = 2;
		public const int DATA_LOADED = 3;
		public const int DATA_CONTINUED = 4;
		public const int DESCS_RESET = 5;
		public const int DATASET_RESET = 6;
		public const int DATA_RESET = 7;
		public const int DATA_RECEIVED = 8;

		private int id;
		private Datablock block;

		public CalcsetEvent(object source, int _id)
		{
			id = _id;
		}

		/// <summary>
		/// This form always sets the code to DATA_RECEIVED; the int form leaves the block null
		/// until setDatablock is called.
		/// </summary>
		public CalcsetEvent(object source, Datablock _block)
		{
			id = DATA_RECEIVED;
			block = _block;
		}

		public int getID()
		{
			return id;
		}

		public Datablock getDatablock()
		{
			return block;
		}

		public void setDatablock(Datablock _block)
		{
			block = _block;
		}
	}
}
