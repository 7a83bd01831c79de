/*
 * Dash screen's thread: TableCommandThread reads, shows and writes the table; this class supplies
 * the ECU read and write calls and the dash capability bit.
 */
using drarono.ecucomm;

namespace drarono
{
	/// <summary>ECU > Dash: reads and writes the dash table.</summary>
	public class DashCommandThread : TableCommandThread
	{
		public DashCommandThread() : base(new Dash(), "Dash Dialog", ECU.DASH_V1_CAPABILITY_MASK)
		{
		}

		protected override int[] readTable(ECU ecu)
		{
			return ecu.getDashTable();
		}

		protected override void writeTable(ECU ecu, int[] table)
		{
			ecu.setDashTable(table);
		}
	}
}
