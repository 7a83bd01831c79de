using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the fuel table: 16 signed adjustments and the two raw bytes after them.</summary>
	public class Fuel : TuningDialog
	{
		private System.Windows.Forms.Label label1;

		public Fuel()
		{
			InitializeComponent();
			show();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Fuel adjustments (signed)";
			this.Controls.Add(this.label1);

			addGrid(32, 216);
			addRows("Fuel", 16, -128, 127);
			addRows("Raw byte", 2, 0, 255);
			this.Text = "Fuel";
		}
	}
}
