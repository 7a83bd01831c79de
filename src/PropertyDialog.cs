/*
 * Hosts a list of SimplePropertyEditPanel controls stacked in a scrolling area; OK asks each one
 * to persist its values, and Cancel closes without doing so.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using drarono.data;

namespace drarono
{
	/// <summary>
	/// Shows a calc routine's property panels; OK keeps the values they hold, Cancel leaves them.
	/// </summary>
	public class PropertyDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelArea;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;
		private ArrayList panels = new ArrayList();

		public PropertyDialog()
		{
			InitializeComponent();
		}

		public void setPropertyPanels(ArrayList _panels)
		{
			// null is treated as no panels, so okBtn_Click can loop without a check.
			panels = (_panels == null) ? new ArrayList() : _panels;
			panelArea.Controls.Clear();
			int top = 0;
			foreach (SimplePropertyEditPanel panel in panels)
			{
				panel.initialize();
				panelArea.Controls.Add(panel);
				// Each panel is placed below the one before it; for example, heights 40 and 60
				// give tops of 0 and 40.
				panel.Top = top;
				top += panel.Height;
			}
		}

		private void okBtn_Click(object sender, System.EventArgs e)
		{
			// leaving the fields makes their validators correct the text
			okBtn.Focus();
			// Panels persist in list order, after the focus change above has run their validators.
			foreach (SimplePropertyEditPanel panel in panels)
				panel.persistValues(true);
		}

		private void InitializeComponent()
		{
			this.panelArea = new System.Windows.Forms.Panel();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// panelArea
			// 
			this.panelArea.AutoScroll = true;
			this.panelArea.Location = new System.Drawing.Point(0, 0);
			this.panelArea.Size = new System.Drawing.Size(240, 224);
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(16, 232);
			this.okBtn.Size = new System.Drawing.Size(72, 32);
			this.okBtn.Text = "OK";
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(152, 232);
			this.cancelBtn.Size = new System.Drawing.Size(72, 32);
			this.cancelBtn.Text = "Cancel";
			// 
			// PropertyDialog
			// 
			this.CancelButton = this.cancelBtn;
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(240, 280);
			this.ControlBox = false;
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.panelArea);
			this.Name = "PropertyDialog";
			this.Text = "Properties";
			this.ResumeLayout(false);
		}
	}
}
