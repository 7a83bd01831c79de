using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the antilag table: 7 values, the third signed.</summary>
	public class ALS : TuningDialog
	{
		private System.Windows.Forms.Label label1;

		public ALS()
		{
			InitializeComponent();
			show();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Antilag settings";
			this.Controls.Add(this.label1);

			addGrid(32, 216);
			addRows("ALS", 2, 0, 255);
			addRows("ALS", 1, -128, 127);
			addRows("ALS", 4, 0, 255);
			this.Text = "Antilag";
		}
	}
}
