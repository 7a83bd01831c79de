/*
 * Edits the settings held in Environment. The constructor builds the controls, attaches range
 * validators for 1 to 100 to the two update boxes, then loads every current value from
 * Environment. OK writes each field back and closes. Cancel only closes, so nothing is stored
 * unless OK is pressed.
 */
using System;
using System.Windows.Forms;

using drarono.gui;
using Environment = drarono.data.Environment;

namespace drarono
{
	/// <summary>
	/// Display > Options: the settings no other screen sets. The ECU port is a serial port's name,
	/// or a TCP port number on this machine.
	/// </summary>
	public class Options : Form
	{
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.TextBox portText;
		private System.Windows.Forms.CheckBox autoCacheCB;
		private System.Windows.Forms.CheckBox autoframeCB;
		private System.Windows.Forms.Label graphLabel;
		private System.Windows.Forms.TextBox graphText;
		private System.Windows.Forms.Label textLabel;
		private System.Windows.Forms.TextBox textText;
		private System.Windows.Forms.Label commentLabel;
		private System.Windows.Forms.TextBox commentText;
		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button Cancel;
		private TextFieldValidator graphValidator;
		private TextFieldValidator textValidator;

		public Options()
		{
			// This must run before the validators are created, because they wrap graphText and
			// textText, which are created here.
			InitializeComponent();
			graphValidator = new IntRangeValidator(graphText, 1, 100);
			textValidator = new IntRangeValidator(textText, 1, 100);
			// Each box sends both its focus loss and its key presses to its own validator.
			graphText.LostFocus += new System.EventHandler(graphValidator.focusLost);
			graphText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(graphValidator.actionPerformed);
			textText.LostFocus += new System.EventHandler(textValidator.focusLost);
			textText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textValidator.actionPerformed);

			portText.Text = Environment.get_PortID();
			autoCacheCB.Checked = Environment.getAutoECUCache();
			autoframeCB.Checked = Environment.getAutoframeOnCapture();
			// The interval is set through the validator's ValueInt, and okBtn_Click reads it back
			// the same way.
			graphValidator.ValueInt = Environment.getGraphUpdateInt();
			textValidator.ValueInt = Environment.getTextUpdateInt();
			commentText.Text = Environment.getDefaultComment();
		}

		private void okBtn_Click(System.Object sender, System.EventArgs e)
		{
			// Trimming drops surrounding spaces, so " COM3 " is stored as "COM3".
			Environment.set_PortID(portText.Text.Trim());
			Environment.setAutoECUCache(autoCacheCB.Checked);
			Environment.setAutoframeOnCapture(autoframeCB.Checked);
			Environment.setGraphUpdateInt(graphValidator.ValueInt);
			Environment.setTextUpdateInt(textValidator.ValueInt);
			Environment.setDefaultComment(commentText.Text);
			Close();
		}

		private void cancelBtn_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}

		private Label addLabel(string text, int y)
		{
			Label label = new Label();
			label.Location = new System.Drawing.Point(8, y);
			label.Size = new System.Drawing.Size(136, 20);
			label.Text = text;
			// The helper adds the label to Controls itself, so InitializeComponent only adds the
			// checkboxes and buttons.
			this.Controls.Add(label);
			return label;
		}

		private TextBox addText(int y, int width)
		{
			TextBox text = new TextBox();
			// This right-aligns every box at x = 232. A width of 96 starts at 136, and the comment
			// box of width 224 starts at 8.
			text.Location = new System.Drawing.Point(232 - width, y);
			text.Size = new System.Drawing.Size(width, 22);
			this.Controls.Add(text);
			return text;
		}

		private void InitializeComponent()
		{
			this.portLabel = addLabel("ECU port", 10);
			this.portText = addText(8, 96);
			this.autoCacheCB = new System.Windows.Forms.CheckBox();
			this.autoCacheCB.Location = new System.Drawing.Point(8, 40);
			this.autoCacheCB.Size = new System.Drawing.Size(224, 20);
			this.autoCacheCB.Text = "Read all tables on connect";
			this.autoframeCB = new System.Windows.Forms.CheckBox();
			this.autoframeCB.Location = new System.Drawing.Point(8, 64);
			this.autoframeCB.Size = new System.Drawing.Size(224, 20);
			this.autoframeCB.Text = "Autoframe on capture";
			this.graphLabel = addLabel("Graph update every", 98);
			this.graphText = addText(96, 48);
			this.textLabel = addLabel("Text update every", 130);
			this.textText = addText(128, 48);
			this.commentLabel = addLabel("Default comment", 162);
			this.commentText = addText(184, 224);

			this.ok = new System.Windows.Forms.Button();
			this.ok.Location = new System.Drawing.Point(16, 232);
			this.ok.Size = new System.Drawing.Size(72, 32);
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.okBtn_Click);
			this.Cancel = new System.Windows.Forms.Button();
			this.Cancel.Location = new System.Drawing.Point(152, 232);
			this.Cancel.Size = new System.Drawing.Size(72, 32);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.cancelBtn_Click);

			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(240, 293);
			this.ControlBox = false;
			this.Controls.Add(this.autoCacheCB);
			this.Controls.Add(this.autoframeCB);
			this.Controls.Add(this.ok);
			this.Controls.Add(this.Cancel);
			this.Text = "Options";
		}
	}
}
