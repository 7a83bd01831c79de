/*
 * Pick-list form: the caller fills the heading and options, then reads getSelectedIndex; the
 * buttons' DialogResult closes the form when it is shown modally.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>
	/// Picks one name from a list: which input an alias stands for, or a value's new name.
	/// </summary>
	public class AliasSelectDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.ListBox optionList;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;

		public AliasSelectDialog()
		{
			InitializeComponent();
		}

		public void setHeaderLabel(string text)
		{
			headerLabel.Text = text;
		}

		public void setListOptions(ArrayList options)
		{
			optionList.Items.Clear();
			foreach (object option in options)
				optionList.Items.Add(option.ToString());
			// Preselecting the first option means OK with no click returns 0; an empty list leaves
			// the index at -1.
			if (options.Count > 0)
				optionList.SelectedIndex = 0;
		}

		/// <summary>The chosen option's index, -1 if none.</summary>
		public int getSelectedIndex()
		{
			return optionList.SelectedIndex;
		}

		private void InitializeComponent()
		{
			this.headerLabel = new System.Windows.Forms.Label();
			this.optionList = new System.Windows.Forms.ListBox();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// headerLabel
			// 
			this.headerLabel.Location = new System.Drawing.Point(8, 8);
			this.headerLabel.Size = new System.Drawing.Size(224, 20);
			// 
			// optionList
			// 
			this.optionList.Location = new System.Drawing.Point(8, 32);
			this.optionList.Size = new System.Drawing.Size(224, 184);
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(16, 232);
			this.okBtn.Size = new System.Drawing.Size(72, 32);
			this.okBtn.Text = "OK";
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(152, 232);
			this.cancelBtn.Size = new System.Drawing.Size(72, 32);
			this.cancelBtn.Text = "Cancel";
			// 
			// AliasSelectDialog
			// 
			this.AcceptButton = this.okBtn;
			this.CancelButton = this.cancelBtn;
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(240, 280);
			this.ControlBox = false;
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.optionList);
			this.Controls.Add(this.headerLabel);
			this.Name = "AliasSelectDialog";
			this.Text = "Select";
			this.ResumeLayout(false);
		}
	}
}
