/*
 * RPM screen's thread: the same table flow, with both the V1 and V2 RPM capability bits passed as
 * the capability mask.
 */
using drarono.ecucomm;

namespace drarono
{
	/// <summary>ECU > RPMS: reads and writes the RPM table.</summary>
	public class RPMSCommandThread : TableCommandThread
	{
		public RPMSCommandThread() : base(new RPMS(), "RPMS Dialog", ECU.RPM_CONTROL_V1_CAPABILITY_MASK | ECU.RPM_CONTROL_V2_CAPABILITY_MASK)
		{
		}

		protected override int[] readTable(ECU ecu)
		{
			return ecu.getRPMTable();
		}

		protected override void writeTable(ECU ecu, int[] table)
		{
			ecu.setRPMTable(table);
		}
	}
}
