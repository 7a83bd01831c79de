namespace drarono.event1
{
	/// <summary>An ECU connection event, fired by ECU and heard by Dataset.</summary>
	public class ECUEvent : System.EventArgs
	{
		public const int ECU_OPEN = 1;
		public const int ECU_CLOSED = 2;
		public const int ECU_STREAM_START = 3;
		public const int ECU_STREAM_STOP = 4;
		public const int ECU_READ_THREAD_OPENED = 5;

		// the same events, as a data source sees them
		public const int TYPE_TOC_RELOAD = ECU_OPEN;
		/// <summary>
		/// These aliases share values with the ECU_ ids, so one switch cannot list both names of an
		/// id.
		/// </summary>
		public const int TYPE_DATASOURCE_DISCONNECTED = ECU_CLOSED;
		public const int TYPE_DATASOURCE_CONNECTED = ECU_READ_THREAD_OPENED;
		/// <summary>
		/// It has no ECU_ counterpart, so it must stay clear of ids 1 to 5.
		/// </summary>
		public const int TYPE_DATASOURCE_RESET = 6;

		private int id;

		public ECUEvent(object source, int _id)
		{
			id = _id;
		}

		public int getID()
		{
			return id;
		}
	}
}
