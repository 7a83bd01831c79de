using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the dash table: 6 values, the second and third 16 bit.</summary>
	public class Dash : TuningDialog
	{
		public Dash() : base("Dash", "Dash settings")
		{
			// Rows follow the table order: one byte, two 16-bit values, three bytes.
			addRows("Dash", 1, 0, 255);
			addRows("Dash", 2, 0, 65535);
			addRows("Dash", 3, 0, 255);
			show();
		}
	}
}
