using System;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace drarono
{
	/// <summary>Displays and allows changing the 16 ignition advance changes.</summary>
	public class Timing : TuningDialog
	{
		public C1FlexGrid TimingGrid;
		private System.Windows.Forms.Label label1;

		public Timing()
		{
			InitializeComponent();
			show();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Ignition advance change (deg)";
			this.Controls.Add(this.label1);

			this.TimingGrid = addGrid(32, 216);
			addRows("Advance", 16, -128, 127);
			this.Text = "Timing";
		}
	}
}
