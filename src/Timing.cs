using System;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace drarono
{
	/// <summary>Displays and allows changing the 16 ignition advance changes.</summary>
	public class Timing : TuningDialog
	{
		public C1FlexGrid TimingGrid;

		public Timing() : base("Timing", "Ignition advance change (deg)")
		{
			TimingGrid = valueGrid;
			// Sixteen rows, each kept between -128 and 127, the range of a signed byte.
			addRows("Advance", 16, -128, 127);
			show();
		}
	}
}
