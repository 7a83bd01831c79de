/*
 * Knock screen's thread: TableCommandThread reads, shows and writes the table; this class supplies
 * the ECU read and write calls and the knock capability bit.
 */
using drarono.ecucomm;

namespace drarono
{
	/// <summary>ECU > Knock: reads and writes the knock table.</summary>
	public class KnockCommandThread : TableCommandThread
	{
		public KnockCommandThread() : base(new Knock(), "Knock Dialog", ECU.KNOCK_V1_CAPABILITY_MASK)
		{
		}

		protected override int[] readTable(ECU ecu)
		{
			return ecu.getKnockTable();
		}

		protected override void writeTable(ECU ecu, int[] table)
		{
			ecu.setKnockTable(table);
		}
	}
}
