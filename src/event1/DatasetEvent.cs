using drarono.data;

namespace drarono.event1
{
	/// <summary>A Dataset change: capture started (1) or stopped (2), filename, TOC or data changed, or a new datablock.</summary>
	public class DatasetEvent : System.EventArgs
	{
		/// <summary>
		/// Ids 1 and 2 (capture started and stopped) have no named constant here.
		/// </summary>
		public const int TYPE_FILENAME_CHANGED = 3;
		public const int TYPE_TOC_CHANGED = 5;
		public const int TYPE_DATA_CHANGED = 6;
		public const int TYPE_DATA_RECEIVED = 7;

		private int id;
		private Datablock block;

		public DatasetEvent(object source, int _id)
		{
			id = _id;
		}

		/// <summary>
		/// This form always sets TYPE_DATA_RECEIVED; the int form leaves the block null.
		/// </summary>
		public DatasetEvent(object source, Datablock _block)
		{
			id = TYPE_DATA_RECEIVED;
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
