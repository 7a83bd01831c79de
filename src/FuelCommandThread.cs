/*
 * Fuel screen's thread: TableCommandThread reads, shows and writes the table; this class supplies
 * the ECU read and write calls and the fuel capability bit.
 */
using drarono.ecucomm;

namespace drarono
{
	/// <summary>ECU > Fuel: reads and writes the fuel table.</summary>
	public class FuelCommandThread : TableCommandThread
	{
		public FuelCommandThread() : base(new Fuel(), "Fuel Dialog", ECU.FUEL_TABLE_V1_CAPABILITY_MASK)
		{
		}

		protected override int[] readTable(ECU ecu)
		{
			return ecu.getFuelTable();
		}

		protected override void writeTable(ECU ecu, int[] table)
		{
			ecu.setFuelTable(table);
		}
	}
}
