using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the knock table: 2 values.</summary>
	public class Knock : TuningDialog
	{
		private System.Windows.Forms.Label label1;

		public Knock()
		{
			InitializeComponent();
			show();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Knock settings";
			this.Controls.Add(this.label1);

			addGrid(32, 216);
			addRows("Knock", 2, 0, 255);
			this.Text = "Knock";
		}
	}
}
