/*
 * Sets the graph's width in whole seconds, from 1 to 120. Moving the bar previews the width
 * through setDisplayXWidth. OK commits it with setLastXWidth. Cancel restores the display to the
 * last committed width.
 */
using System;
using System.Windows.Forms;

using drarono.data;
using drarono.gui;

namespace drarono
{
	/// <summary>Display > Scale: the graph's time width, shown as it is chosen; OK keeps it, Cancel goes back.</summary>
	public class Scale : Form
	{
		private System.Windows.Forms.Label widthLabel;
		private System.Windows.Forms.TrackBar widthBar;
		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button Cancel;
		private GraphPanel graph;

		public Scale(GraphPanel _graph)
		{
			graph = _graph;
			InitializeComponent();
			int seconds = (int)Math.Round(graph.getLastXWidth() / 1000000f);
			// The value is rounded and clamped, so 45.4 s becomes 45 and 300 s becomes 120. A
			// changed value fires ValueChanged, which already previews it.
			widthBar.Value = Math.Max(widthBar.Minimum, Math.Min(widthBar.Maximum, seconds));
			// This is still needed when the value is unchanged, because then no event fires to set
			// the label.
			showWidth();
		}

		/// <summary>The chosen width, in microseconds as the graph's timestamps.</summary>
		private float getWidth()
		{
			return widthBar.Value * 1000000f;
		}

		private void showWidth()
		{
			widthLabel.Text = "Graph width: " + widthBar.Value + " s";
		}

		private void widthBar_Scroll(System.Object sender, System.EventArgs e)
		{
			showWidth();
			graph.setDisplayXWidth(getWidth());
		}

		private void okBtn_Click(System.Object sender, System.EventArgs e)
		{
			graph.setLastXWidth(getWidth());
			Close();
		}

		private void cancelBtn_Click(System.Object sender, System.EventArgs e)
		{
			graph.setDisplayXWidth(graph.getLastXWidth());
			Close();
		}

		private void InitializeComponent()
		{
			this.widthLabel = new System.Windows.Forms.Label();
			this.widthLabel.Location = new System.Drawing.Point(8, 8);
			this.widthLabel.Size = new System.Drawing.Size(224, 20);
			this.widthBar = new System.Windows.Forms.TrackBar();
			this.widthBar.Location = new System.Drawing.Point(8, 40);
			this.widthBar.Size = new System.Drawing.Size(224, 45);
			this.widthBar.Minimum = 1;
			this.widthBar.Maximum = 120;
			this.widthBar.TickFrequency = 10;
			this.widthBar.ValueChanged += new System.EventHandler(this.widthBar_Scroll);

			this.ok = new System.Windows.Forms.Button();
			this.ok.Location = new System.Drawing.Point(16, 100);
			this.ok.Size = new System.Drawing.Size(72, 32);
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.okBtn_Click);
			this.Cancel = new System.Windows.Forms.Button();
			this.Cancel.Location = new System.Drawing.Point(152, 100);
			this.Cancel.Size = new System.Drawing.Size(72, 32);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.cancelBtn_Click);

			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(240, 144);
			this.ControlBox = false;
			this.Controls.Add(this.widthLabel);
			this.Controls.Add(this.widthBar);
			this.Controls.Add(this.ok);
			this.Controls.Add(this.Cancel);
			this.Text = "Scale";
		}
	}
}
