using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the dash table: 6 values, the second and third 16 bit.</summary>
	public class Dash : TuningDialog
	{
		private System.Windows.Forms.Label label1;

		public Dash()
		{
			InitializeComponent();
			show();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Dash settings";
			this.Controls.Add(this.label1);

			addGrid(32, 216);
			addRows("Dash", 1, 0, 255);
			addRows("Dash", 2, 0, 65535);
			addRows("Dash", 3, 0, 255);
			this.Text = "Dash";
		}
	}
}
