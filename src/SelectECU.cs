/*
 * Holds two forms. SelectECU is a startup chooser with no close box. Each of its buttons stores a
 * group of ECU ids in Environment and sets DialogResult to OK. Nitrous edits nitrous-control
 * settings through one validator per text box, exposed as set and get pairs. Its OK and Cancel
 * buttons only call the subscriber delegates, and setCapability switches a V2 mode that offsets
 * the high RPM by 2000 and shows the timing field.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using drarono;
using drarono.ecucomm;
using drarono.data;

namespace drarono
{
	/// <summary>
	/// Summary description for SelectECU.
	/// </summary>
	public class SelectECU : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
      private System.Windows.Forms.Button button1g;
      private System.Windows.Forms.Button button2g;
		private System.ComponentModel.IContainer components = null;

		override protected void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
         this.mainMenu1 = new System.Windows.Forms.MainMenu();
         this.button1g = new System.Windows.Forms.Button();
         this.button2g = new System.Windows.Forms.Button();
         this.SuspendLayout();

         this.button1g.BackColor = System.Drawing.SystemColors.Info;
         this.button1g.Location = new System.Drawing.Point(23, 80);
         this.button1g.Name = "button1g";
         this.button1g.Size = new System.Drawing.Size(181, 30);
         this.button1g.TabIndex = 0;
         this.button1g.Text = "1G ECU  (1990 - 1994)";
         this.button1g.Click += new System.EventHandler(this.button1g_Click);
         // 
         // button2g
         // 
         this.button2g.BackColor = System.Drawing.SystemColors.Info;
         this.button2g.Location = new System.Drawing.Point(23, 173);
         this.button2g.Name = "button2g";
         this.button2g.Size = new System.Drawing.Size(181, 30);
         this.button2g.TabIndex = 1;
         this.button2g.Text = "2G ECU (1995 - 1999)";
         this.button2g.Click += new System.EventHandler(this.button2g_Click);

			//
			// SelectECU
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;   // we do not want to put a close box to get out of the program
         this.Controls.Add(this.button2g);
         this.Controls.Add(this.button1g);
         this.MinimizeBox = false;
			this.Name = "SelectECU";
  			this.Text = "SelectECU";
			this.TopMost = true;
         this.ResumeLayout(false);
		}

		public SelectECU()
		{            
            // Set first so that any close other than through the two buttons reports Cancel.
            this.DialogResult = DialogResult.Cancel;
			InitializeComponent();
		}

      private void button1g_Click(object sender, EventArgs e)
      {
         drarono.data.Environment.setSelectedECUID(ECUMap.ALL_1G_ECU_IDS);
         // On a form shown with ShowDialog, setting DialogResult closes it and returns OK.
         DialogResult = DialogResult.OK;
      }

      private void button2g_Click(object sender, EventArgs e)
      {
         drarono.data.Environment.setSelectedECUID(ECUMap.ALL_2G_ECU_IDS);
         DialogResult = DialogResult.OK;
      }
	}

   //-------------------------------------------------------------
   public class Nitrous : System.Windows.Forms.Form
   {
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.Button OK;
      private System.Windows.Forms.CheckBox enableN2OCB;
      private System.Windows.Forms.TextBox n2oTPSText;
      private System.Windows.Forms.TextBox n2oSpeedText;
      private System.Windows.Forms.TextBox n2oKnockText;
      private System.Windows.Forms.MainMenu mainMenu1;
      private System.Windows.Forms.TextBox n2oTimingText;
      private System.Windows.Forms.Label label6;
      private System.Windows.Forms.Button Cancel;

      private drarono.gui.RPM32Validator rpmLoValidator;
      private drarono.gui.RPM32Validator rpmHiValidator;
      private drarono.gui.TextFieldValidator tpsValidator;
      private drarono.gui.TextFieldValidator spdValidator;
      private drarono.gui.TextFieldValidator knockValidator;
      private drarono.gui.TextFieldValidator timingValidator;
      private System.Collections.ArrayList subsok;
      private System.Collections.ArrayList subscancel;
      private System.Windows.Forms.TextBox n2oRPMLoText;
      private System.Windows.Forms.TextBox n2oRPMHiText;

      /// <summary>
      /// False until setCapability runs; it decides the high-RPM offset and whether the timing
      /// field is shown.
      /// </summary>
      private bool doV2Stuff;

      public Nitrous()
      {
         InitializeComponent();
     
         // validators
         rpmLoValidator = new drarono.gui.RPM32Validator(n2oRPMLoText);
         rpmHiValidator = new drarono.gui.RPM32Validator(n2oRPMHiText);
         // TPS is limited to 0 to 100, knock to 0 to 15 and timing to 0 to 10; RPM and speed use
         // their own validator types.
         tpsValidator = new drarono.gui.IntRangeValidator(n2oTPSText, 0, 100);
         spdValidator = new drarono.gui.SpeedValidator(n2oSpeedText);
         knockValidator = new drarono.gui.IntRangeValidator(n2oKnockText, 0, 15);
         timingValidator = new drarono.gui.IntRangeValidator(n2oTimingText, 0, 10);

         // Each box passes its focus and key events to its own validator.
         n2oRPMLoText.GotFocus += new EventHandler(rpmLoValidator.focusGained);
         n2oRPMLoText.LostFocus += new EventHandler(rpmLoValidator.focusLost);
         n2oRPMLoText.KeyPress += new KeyPressEventHandler(rpmLoValidator.actionPerformed);
         
         n2oRPMHiText.GotFocus += new EventHandler(rpmHiValidator.focusGained);
         n2oRPMHiText.LostFocus += new EventHandler(rpmHiValidator.focusLost);
         n2oRPMHiText.KeyPress += new KeyPressEventHandler(rpmHiValidator.actionPerformed);
     
         n2oTPSText.GotFocus += new EventHandler(tpsValidator.focusGained);
         n2oTPSText.LostFocus += new EventHandler(tpsValidator.focusLost);
         n2oTPSText.KeyPress += new KeyPressEventHandler(tpsValidator.actionPerformed);

         n2oSpeedText.GotFocus += new EventHandler(spdValidator.focusGained);
         n2oSpeedText.LostFocus += new EventHandler(spdValidator.focusLost);
         n2oSpeedText.KeyPress += new KeyPressEventHandler(spdValidator.actionPerformed);

         n2oKnockText.GotFocus += new EventHandler(knockValidator.focusGained);
         n2oKnockText.LostFocus += new EventHandler(knockValidator.focusLost);
         n2oKnockText.KeyPress += new KeyPressEventHandler(knockValidator.actionPerformed);

         n2oTimingText.GotFocus += new EventHandler(timingValidator.focusGained);
         n2oTimingText.LostFocus += new EventHandler(timingValidator.focusLost);
         n2oTimingText.KeyPress += new KeyPressEventHandler(timingValidator.actionPerformed);

         subsok=new ArrayList();
         subscancel=new ArrayList();

         // The form starts visible but disabled; show repeats this, syncs the fields with the
         // checkbox and repaints at once.
         Visible=true;
         Enabled=false;
         show();
      }


      public void setLoRPM(int val)
      {
         rpmLoValidator.ValueInt = val;
      }

      /// <summary>
      /// In V2 mode the box holds val + 2000 and getHiRPM subtracts it again, so 3000 is shown as
      /// 5000 and read back as 3000. doV2Stuff must match for the set and the get, so call
      /// setCapability before either.
      /// </summary>
      public void setHiRPM(int val)
      {
         if (doV2Stuff)
            val += 2000;
         rpmHiValidator.ValueInt = val;
      }

      public void setTPS(int val)
      {
         tpsValidator.ValueInt = val;
      }

      public void setSpeed(int val)
      {
         spdValidator.ValueInt = val;
      }

      public void setKnock(int val)
      {
         knockValidator.ValueInt = val;
      }

      public void setTiming(int val)
      {
         timingValidator.ValueInt = val;
      }

      public void setN2OEnable(bool val)
      {
         enableN2OCB.Checked = val;
         // Assigning Checked raises CheckStateChanged only when the value changes, so the handler
         // is called directly to sync the fields every time.
         enableN2OCB_CheckStateChanged(null, null);
      }

      public int getLoRPM()
      {
         return rpmLoValidator.ValueInt;
      }

      public int getHiRPM()
      {
         int ret = rpmHiValidator.ValueInt;
         if (doV2Stuff)
            ret -= 2000;
         return ret;
      }

      public int getTPS()
      {
         return tpsValidator.ValueInt;
      }

      public int getSpeed()
      {
         return spdValidator.ValueInt;
      }

      public int getKnock()
      {
         return knockValidator.ValueInt;
      }

      public int getTiming()
      {
         return timingValidator.ValueInt;
      }

      public bool getN2OEnable()
      {
         return enableN2OCB.Checked;
      }

      /// <summary>
      /// Subscribers are called in the order added and may be added twice; Remok and Remcancel
      /// remove one occurrence.
      /// </summary>
      public void Attachok(gotokbtn sub)
      {
         subsok.Add(sub);
      }

      public void Attachcancel(gotcancel sub)
      {
         subscancel.Add(sub);
      }

      public void Remok(gotokbtn sub)
      {
         subsok.Remove(sub);
      }

      public void Remcancel(gotcancel sub)
      {
         subscancel.Remove(sub);
      }

      /// <summary>
      /// The form neither closes nor hides itself. A subscriber that attaches or removes during
      /// this loop changes the ArrayList inside foreach, which throws.
      /// </summary>
      public void Notifyok()
      {
         foreach (gotokbtn sub in subsok)
         {
            sub();
         }
         
      }

      public void Notifycancel()
      {
         foreach (gotcancel sub in subscancel)
         {
            sub();
         }
      }

      private void okBtn_Click(object sender, System.EventArgs e)
      {
         Notifyok();
      }

      private void cancelBtn_Click(object sender, System.EventArgs e)
      {
         Notifycancel();
      }

      override protected void Dispose( bool disposing )
      {
         base.Dispose( disposing );
      }

      private void InitializeComponent()
      {
         this.enableN2OCB = new System.Windows.Forms.CheckBox();
         this.label1 = new System.Windows.Forms.Label();
         this.n2oRPMLoText = new System.Windows.Forms.TextBox();
         this.label2 = new System.Windows.Forms.Label();
         this.n2oRPMHiText = new System.Windows.Forms.TextBox();
         this.label3 = new System.Windows.Forms.Label();
         this.n2oTPSText = new System.Windows.Forms.TextBox();
         this.label4 = new System.Windows.Forms.Label();
         this.n2oSpeedText = new System.Windows.Forms.TextBox();
         this.label5 = new System.Windows.Forms.Label();
         this.n2oKnockText = new System.Windows.Forms.TextBox();
         this.OK = new System.Windows.Forms.Button();
         this.Cancel = new System.Windows.Forms.Button();
         this.mainMenu1 = new System.Windows.Forms.MainMenu();
         this.n2oTimingText = new System.Windows.Forms.TextBox();
         this.label6 = new System.Windows.Forms.Label();

         this.enableN2OCB.Location = new System.Drawing.Point(16, 8);
         this.enableN2OCB.Size = new System.Drawing.Size(144, 20);
         this.enableN2OCB.Text = "Enable Nitrous Control";
         this.enableN2OCB.CheckStateChanged+=new EventHandler(enableN2OCB_CheckStateChanged);

         this.label1.Location = new System.Drawing.Point(16, 40);
         this.label1.Size = new System.Drawing.Size(120, 20);
         this.label1.Text = "Activate Above(RPM)";

         this.n2oRPMLoText.Location = new System.Drawing.Point(152, 40);
         this.n2oRPMLoText.Size = new System.Drawing.Size(80, 22);
         this.n2oRPMLoText.Text = "";

         this.label2.Location = new System.Drawing.Point(16, 72);
         this.label2.Text = "And Below(RPM)";

         this.n2oRPMHiText.Location = new System.Drawing.Point(152, 72);
         this.n2oRPMHiText.Size = new System.Drawing.Size(80, 22);
         this.n2oRPMHiText.Text = "";

         this.label3.Location = new System.Drawing.Point(16, 104);
         this.label3.Size = new System.Drawing.Size(112, 20);
         this.label3.Text = "And TPS above(%)";

         this.n2oTPSText.Location = new System.Drawing.Point(152, 104);
         this.n2oTPSText.Size = new System.Drawing.Size(80, 22);
         this.n2oTPSText.Text = "";

         this.label4.Location = new System.Drawing.Point(8, 136);
         this.label4.Size = new System.Drawing.Size(136, 20);
         this.label4.Text = "And Speed above(mph)";

         this.n2oSpeedText.Location = new System.Drawing.Point(152, 136);
         this.n2oSpeedText.Size = new System.Drawing.Size(80, 22);
         this.n2oSpeedText.Text = "";

         this.label5.Location = new System.Drawing.Point(8, 168);
         this.label5.Size = new System.Drawing.Size(136, 20);
         this.label5.Text = "And Knock below (deg)";

         this.n2oKnockText.Location = new System.Drawing.Point(152, 168);
         this.n2oKnockText.Size = new System.Drawing.Size(80, 22);
         this.n2oKnockText.Text = "";

         this.OK.Location = new System.Drawing.Point(16, 232);
         this.OK.Size = new System.Drawing.Size(72, 32);
         this.OK.Text = "OK";
         this.OK.Click += new EventHandler(this.okBtn_Click);

         this.Cancel.Location = new System.Drawing.Point(136, 232);
         this.Cancel.Size = new System.Drawing.Size(72, 32);
         this.Cancel.Text = "Cancel";
         this.Cancel.Click += new EventHandler(this.cancelBtn_Click);

         this.n2oTimingText.Location = new System.Drawing.Point(152, 200);
         this.n2oTimingText.Size = new System.Drawing.Size(80, 22);
         this.n2oTimingText.Text = "";

         this.label6.Location = new System.Drawing.Point(8, 200);
         this.label6.Size = new System.Drawing.Size(136, 20);
         this.label6.Text = "Retard Timing by (deg)";

			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(240, 293);
			this.ControlBox = false;   // we do not want to put a close box to get out of the program
         this.Controls.Add(this.label6);
         this.Controls.Add(this.n2oTimingText);
         this.Controls.Add(this.Cancel);
         this.Controls.Add(this.OK);
         this.Controls.Add(this.n2oKnockText);
         this.Controls.Add(this.label5);
         this.Controls.Add(this.n2oSpeedText);
         this.Controls.Add(this.label4);
         this.Controls.Add(this.n2oTPSText);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.n2oRPMHiText);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.n2oRPMLoText);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.enableN2OCB);
         this.Menu = this.mainMenu1;
  			this.Text = "Nitrous Control FPR";
      }

      /// <summary>
      /// Enables or disables the inputs and their labels together; label6 is left alone because
      /// setCapability controls its visibility.
      /// </summary>
      private void enableN2OCB_CheckStateChanged(object sender, EventArgs e)
      {
         bool doit = enableN2OCB.Checked;
         label1.Enabled=doit;
         label2.Enabled=doit;
         label3.Enabled=doit;
         label4.Enabled=doit;
         label5.Enabled=doit;
         n2oRPMLoText.Enabled=doit;
         n2oRPMHiText.Enabled=doit;
         n2oTPSText.Enabled=doit;
         n2oSpeedText.Enabled=doit;
         n2oKnockText.Enabled=doit;
         n2oTimingText.Enabled=doit;
      }

      public void show()
      {
         Visible=true;
         Enabled=false;
         enableN2OCB_CheckStateChanged(null, null);
         Text = "Connecting .....";
         Update();
      }

      /// <summary>
      /// Reads whether the ECU reports the N2O V2 capability, then sets the high-RPM offset and the
      /// timing field to match.
      /// </summary>
      public void setCapability()
      {
         ECU ecu = drarono.data.Environment.getECU();
         doV2Stuff = ecu.hasReadCapability(ECU.N2O_V2_CAPABILITY_MASK, false);

         if (doV2Stuff)
         {
            rpmHiValidator.OffsetRPM = 2000;
            label6.Visible=true;
            n2oTimingText.Visible=true;
         }
         else
         {
            rpmHiValidator.OffsetRPM = 0;
            label6.Visible=false;
            n2oTimingText.Visible=false;
         }
      }
   }

}
