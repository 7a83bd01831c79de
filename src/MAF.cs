/*
 * Airflow screen: a grid of 26 rows (9 MAF compensation, 17 speed-density) shorter than the
 * one-table screens, followed by clamp and select fields, each with an IntRangeValidator, and two
 * checkboxes. setCapability hides the select field unless the ECU reports the V2 MAF capability.
 * The grid's values go through GetValue and SetValue, and the other fields through their own
 * accessors.
 */
using System;
using System.Windows.Forms;

using drarono.ecucomm;
using drarono.gui;

namespace drarono
{
	/// <summary>
	/// Displays and allows changing the airflow tables: 9 MAF compensations (%), 17 speed-density
	/// values (shown +100), the MAF clamp, speed density and MAP enables, and on a V2 ECU the MAF select.
	/// </summary>
	public class MAF : TuningDialog
	{
		private System.Windows.Forms.Label clampLabel;
		private System.Windows.Forms.TextBox clampText;
		private System.Windows.Forms.Label selectLabel;
		private System.Windows.Forms.TextBox selectText;
		private System.Windows.Forms.CheckBox sdEnableCB;
		private System.Windows.Forms.CheckBox mapEnableCB;
		private TextFieldValidator clampValidator;
		private TextFieldValidator selectValidator;

		public MAF()
		{
			// InitializeComponent must run first, because the validators wrap text boxes that it
			// creates.
			InitializeComponent();
			// The clamp's range is 0 to 3150 and the select's range is 0 to 255.
			clampValidator = new IntRangeValidator(clampText, 0, 3150);
			selectValidator = new IntRangeValidator(selectText, 0, 255);

			// Focus loss and key presses both go to the validator, so a value is checked whether
			// the user leaves the field or types.
			clampText.LostFocus += new System.EventHandler(clampValidator.focusLost);
			clampText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(clampValidator.actionPerformed);
			selectText.LostFocus += new System.EventHandler(selectValidator.focusLost);
			selectText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(selectValidator.actionPerformed);
			show();
		}

		public override void setCapability()
		{
			bool v2 = drarono.data.Environment.getECU().hasReadCapability(ECU.MAF_COMP_V2_CAPABILITY_MASK, false);
			selectLabel.Visible = v2;
			selectText.Visible = v2;
		}

		public void setMAFSelect(int value)
		{
			selectValidator.ValueInt = value;
		}

		public int getMAFSelect()
		{
			return selectValidator.ValueInt;
		}

		/// <summary>The MAF clamp in Hz.</summary>
		public void setMAFClamp(int value)
		{
			clampValidator.ValueInt = value;
		}

		public int getMAFClamp()
		{
			return clampValidator.ValueInt;
		}

		public bool SDEnable
		{
			get { return sdEnableCB.Checked; }
			set { sdEnableCB.Checked = value; }
		}

		public bool MAPEnable
		{
			get { return mapEnableCB.Checked; }
			set { mapEnableCB.Checked = value; }
		}

		/// <summary>
		/// The grid starts at 8 with height 152 and ends at 160, so the clamp row at 168 sits just
		/// below it. Rows are numbered per label, for example MAF comp % 1 to 9 and SD +100 1 to
		/// 17.
		/// </summary>
		private void InitializeComponent()
		{
			this.clampLabel = new System.Windows.Forms.Label();
			this.clampText = new System.Windows.Forms.TextBox();
			this.selectLabel = new System.Windows.Forms.Label();
			this.selectText = new System.Windows.Forms.TextBox();
			this.sdEnableCB = new System.Windows.Forms.CheckBox();
			this.mapEnableCB = new System.Windows.Forms.CheckBox();

			addGrid(8, 152);
			addRows("MAF comp %", 9, -100, 99);
			addRows("SD +100", 17, 0, 199);

			this.clampLabel.Location = new System.Drawing.Point(8, 168);
			this.clampLabel.Size = new System.Drawing.Size(120, 20);
			this.clampLabel.Text = "MAF clamp (Hz)";
			this.clampText.Location = new System.Drawing.Point(152, 166);
			this.clampText.Size = new System.Drawing.Size(80, 22);

			this.selectLabel.Location = new System.Drawing.Point(8, 192);
			this.selectLabel.Size = new System.Drawing.Size(120, 20);
			this.selectLabel.Text = "MAF select";
			this.selectText.Location = new System.Drawing.Point(152, 190);
			this.selectText.Size = new System.Drawing.Size(80, 22);

			this.sdEnableCB.Location = new System.Drawing.Point(8, 220);
			this.sdEnableCB.Size = new System.Drawing.Size(112, 20);
			this.sdEnableCB.Text = "Speed density";

			this.mapEnableCB.Location = new System.Drawing.Point(128, 220);
			this.mapEnableCB.Size = new System.Drawing.Size(104, 20);
			this.mapEnableCB.Text = "MAP sensor";

			this.Controls.Add(this.clampLabel);
			this.Controls.Add(this.clampText);
			this.Controls.Add(this.selectLabel);
			this.Controls.Add(this.selectText);
			this.Controls.Add(this.sdEnableCB);
			this.Controls.Add(this.mapEnableCB);
			this.Text = "Airflow";
		}
	}
}
