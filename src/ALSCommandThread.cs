/*
 * Antilag screen's thread: TableCommandThread reads, shows and writes the table; this class
 * supplies the ECU read and write calls and the antilag capability bit.
 */
using drarono.ecucomm;

namespace drarono
{
	/// <summary>ECU > Antilag: reads and writes the antilag table.</summary>
	public class ALSCommandThread : TableCommandThread
	{
		public ALSCommandThread() : base(new ALS(), "Antilag Dialog", ECU.ALS_V1_CAPABILITY_MASK)
		{
		}

		protected override int[] readTable(ECU ecu)
		{
			return ecu.getALSTable();
		}

		protected override void writeTable(ECU ecu, int[] table)
		{
			ecu.setALSTable(table);
		}
	}
}
