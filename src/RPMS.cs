using System;
using System.Windows.Forms;

using drarono.ecucomm;

namespace drarono
{
	/// <summary>
	/// Displays and allows changing the RPM table, in rpm: the first setting in 8 rpm steps, the
	/// next ones from the ECU's rev periods; a V2 ECU adds two raw bytes.
	/// </summary>
	public class RPMS : TuningDialog
	{
		public RPMS() : base("RPMS", "RPM settings")
		{
			show();
		}

		public override void setCapability()
		{
			// Rows are added only once, so later calls keep them and their values.
			if (valueGrid.Rows.Count > 0)
				return;
			// Row order must follow the table's order, because values are matched by index. That
			// gives 3 rows on V1 and 6 on V2.
			addRows("RPM", 1, 0, 2040);
			if (drarono.data.Environment.getECU().hasReadCapability(ECU.RPM_CONTROL_V2_CAPABILITY_MASK, false))
			{
				addRows("RPM", 3, 58, 10000);
				addRows("Raw byte", 2, 0, 255);
			}
			else
				addRows("RPM", 2, 58, 10000);
		}
	}
}
