using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the antilag table: 7 values, the third signed.</summary>
	public class ALS : TuningDialog
	{
		public ALS() : base("Antilag", "Antilag settings")
		{
			// Rows follow the table order: two unsigned bytes, one signed byte, four unsigned
			// bytes.
			addRows("ALS", 2, 0, 255);
			addRows("ALS", 1, -128, 127);
			addRows("ALS", 4, 0, 255);
			show();
		}
	}
}
