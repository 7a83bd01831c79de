/*
 * Misc screen: checkboxes in two columns placed by addCheckBox, the left one for the tool outputs
 * and four injectors, the right one for the misc bits and FPS. setCapability shows each group only
 * when the ECU reports its capability bits, and the command thread moves the values through the
 * per-box getters and setters. The injector boxes map to a single mask through injMasks, index by
 * index.
 */
using System;
using System.Windows.Forms;

using drarono.ecucomm;

namespace drarono
{
	/// <summary>
	/// Displays and allows changing the misc tools (solenoids, fuel pump, boost control, injectors)
	/// and the misc bits; each part shows only when the ECU has it.
	/// </summary>
	public class Misc : TuningDialog
	{
		private System.Windows.Forms.CheckBox fuelPumpCB;
		private System.Windows.Forms.CheckBox evapCB;
		private System.Windows.Forms.CheckBox egrCB;
		private System.Windows.Forms.CheckBox fprCB;
		private System.Windows.Forms.CheckBox bcsCB;
		/// <summary>
		/// Four boxes, where index i stands for cylinder i + 1; it must stay the same length as
		/// injMasks.
		/// </summary>
		private System.Windows.Forms.CheckBox[] injCBs;
		private System.Windows.Forms.CheckBox fansCB;
		private System.Windows.Forms.CheckBox invertCASCB;
		private System.Windows.Forms.CheckBox baseTimingCB;
		private System.Windows.Forms.CheckBox diagPinCB;
		private System.Windows.Forms.CheckBox iatBaroCB;
		private System.Windows.Forms.CheckBox invertClutchCB;
		private System.Windows.Forms.CheckBox fpsCB;

		// injector checkboxes by cylinder
		private static readonly int[] injMasks = { ECU.INJ_CYL_1_MASK, ECU.INJ_CYL_2_MASK, ECU.INJ_CYL_3_MASK, ECU.INJ_CYL_4_MASK };

		public Misc()
		{
			InitializeComponent();
			show();
		}

		public override void setCapability()
		{
			ECU ecu = drarono.data.Environment.getECU();
			// The V1 and V2 tool masks are ORed into one query, so this group's check covers both
			// versions' bits.
			bool tools = ecu.hasReadCapability(ECU.MISC_TOOLS_V1_CAPABILITY_MASK | ECU.MISC_TOOLS_V2_CAPABILITY_MASK, false);
			fuelPumpCB.Visible = evapCB.Visible = egrCB.Visible = fprCB.Visible = bcsCB.Visible = tools;
			// The injector boxes depend on the V2 tools bit alone.
			foreach (CheckBox cb in injCBs)
				cb.Visible = ecu.hasReadCapability(ECU.MISC_TOOLS_V2_CAPABILITY_MASK, false);
			// Fans and Invert CAS share one query that covers the fan control and V1 misc bits.
			fansCB.Visible = invertCASCB.Visible = ecu.hasReadCapability(ECU.FAN_CONTROL_V1_CAPABILITY_MASK | ECU.MISC_BITS_V1_CAPABILITY_MASK, false);
			baseTimingCB.Visible = diagPinCB.Visible = iatBaroCB.Visible = ecu.hasReadCapability(ECU.MISC_BITS_V1_CAPABILITY_MASK | ECU.MISC_BITS_V2_CAPABILITY_MASK, false);
			// Invert clutch depends on the V2 misc bits alone.
			invertClutchCB.Visible = ecu.hasReadCapability(ECU.MISC_BITS_V2_CAPABILITY_MASK, false);
			// FPS is tied to the N2O capability, because its flag lives in the N2O table's flags
			// byte.
			fpsCB.Visible = ecu.hasReadCapability(ECU.N2O_V1_CAPABILITY_MASK | ECU.N2O_V2_CAPABILITY_MASK, false);
		}

		public void setFuelPump(bool value) { fuelPumpCB.Checked = value; }
		public void setEvap(bool value) { evapCB.Checked = value; }
		public void setEGR(bool value) { egrCB.Checked = value; }
		public void setFPR(bool value) { fprCB.Checked = value; }
		public void setBCS(bool value) { bcsCB.Checked = value; }
		public void setFans(bool value) { fansCB.Checked = value; }
		public void setInvertCAS(bool value) { invertCASCB.Checked = value; }
		public void setBaseTiming(bool value) { baseTimingCB.Checked = value; }
		public void setDiagPin(bool value) { diagPinCB.Checked = value; }
		public void setIATBaro(bool value) { iatBaroCB.Checked = value; }
		public void setInvertClutch(bool value) { invertClutchCB.Checked = value; }
		public void setFPS(bool value) { fpsCB.Checked = value; }

		public bool getFuelPump() { return fuelPumpCB.Checked; }
		public bool getEvap() { return evapCB.Checked; }
		public bool getEGR() { return egrCB.Checked; }
		public bool getFPR() { return fprCB.Checked; }
		public bool getBCS() { return bcsCB.Checked; }
		public bool getFans() { return fansCB.Checked; }
		public bool getInvertCAS() { return invertCASCB.Checked; }
		public bool getBaseTiming() { return baseTimingCB.Checked; }
		public bool getDiagPin() { return diagPinCB.Checked; }
		public bool getIATBaro() { return iatBaroCB.Checked; }
		public bool getInvertClutch() { return invertClutchCB.Checked; }
		public bool getFPS() { return fpsCB.Checked; }

		/// <summary>The injectors' mask, a bit a cylinder as ECU.INJ_CYL_n_MASK.</summary>
		public void setInjMask(int mask)
		{
			// Each box takes the state of its cylinder's bit, and bits outside injMasks are
			// ignored. For example, a mask holding only INJ_CYL_1_MASK and INJ_CYL_3_MASK checks
			// boxes 1 and 3.
			for (int i = 0; i < injCBs.Length; i++)
				injCBs[i].Checked = (mask & injMasks[i]) != 0;
		}

		public int getInjMask()
		{
			// Starting from 0, the result holds only the injector bits, so a round trip drops any
			// other bits that were in the mask passed to setInjMask.
			int mask = 0;
			for (int i = 0; i < injCBs.Length; i++)
				if (injCBs[i].Checked)
					mask |= injMasks[i];
			return mask;
		}

		private CheckBox addCheckBox(string text, int column, int row)
		{
			CheckBox cb = new CheckBox();
			// Columns are 116 px apart and rows 24 px apart; for example, column 1, row 6 (FPS)
			// lands at (124, 152), and injector 4 at column 0, row 8 lands at (8, 200).
			cb.Location = new System.Drawing.Point(8 + column * 116, 8 + row * 24);
			cb.Size = new System.Drawing.Size(112, 20);
			cb.Text = text;
			this.Controls.Add(cb);
			return cb;
		}

		/// <summary>
		/// The injectors take rows 5 to 8 below Boost control in the left column, and the right
		/// column ends at row 6.
		/// </summary>
		private void InitializeComponent()
		{
			this.fuelPumpCB = addCheckBox("Fuel pump", 0, 0);
			this.evapCB = addCheckBox("Evap", 0, 1);
			this.egrCB = addCheckBox("EGR", 0, 2);
			this.fprCB = addCheckBox("FPR", 0, 3);
			this.bcsCB = addCheckBox("Boost control", 0, 4);
			this.injCBs = new CheckBox[4];
			for (int i = 0; i < 4; i++)
				this.injCBs[i] = addCheckBox("Injector " + (i + 1), 0, 5 + i);
			this.fansCB = addCheckBox("Fans", 1, 0);
			this.invertCASCB = addCheckBox("Invert CAS", 1, 1);
			this.baseTimingCB = addCheckBox("Base timing", 1, 2);
			this.diagPinCB = addCheckBox("Diag pin", 1, 3);
			this.iatBaroCB = addCheckBox("IAT/Baro", 1, 4);
			this.invertClutchCB = addCheckBox("Invert clutch", 1, 5);
			this.fpsCB = addCheckBox("FPS", 1, 6);
			this.Text = "Misc";
		}
	}
}
