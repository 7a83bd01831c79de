using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the fuel table: 16 signed adjustments and the two raw bytes after them.</summary>
	public class Fuel : TuningDialog
	{
		public Fuel() : base("Fuel", "Fuel adjustments (signed)")
		{
			// Row order is 16 signed adjustments and then 2 raw bytes, 18 values in all.
			addRows("Fuel", 16, -128, 127);
			addRows("Raw byte", 2, 0, 255);
			show();
		}
	}
}
