/*
 * Trouble-code screen: setDTCs renders each code with its description, and the Clear button only
 * notifies the attached gotzerobtn subscribers. The command thread subscribes and does the ECU
 * work.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using drarono.data;
using drarono.ecucomm;

namespace drarono
{
	/// <summary>Lists the ECU's stored trouble codes with their descriptions; Clear erases them.</summary>
	public class DTC : TuningDialog
	{
		private System.Windows.Forms.ListBox dtcList;
		private System.Windows.Forms.Button clearBtn;
		private System.Collections.ArrayList subszero;

		public DTC()
		{
			subszero = new System.Collections.ArrayList();
			InitializeComponent();
			show();
		}

		/// <summary>Shows the codes of an ECU, each with its description.</summary>
		public void setDTCs(int ecuID, ArrayList dtcs)
		{
			dtcList.Items.Clear();
			foreach (int dtc in dtcs)
			{
				// The format depends on the ECU id: ids in ALL_2G_ECU_IDS get a P before a
				// four-digit hex code, others a two-digit hex code.
				string code = ((ecuID & ECUMap.ALL_2G_ECU_IDS) != 0) ? "P" + Formatter.toHex4(dtc) : Formatter.toHex2(dtc);
				dtcList.Items.Add(code + " " + ECUDTC.getDTCDesc(ecuID, dtc));
			}
			if (dtcs.Count == 0)
				dtcList.Items.Add("No stored codes");
			// The placeholder row does not count, so Clear is only enabled when codes are stored.
			clearBtn.Enabled = dtcs.Count > 0;
		}

		public ArrayList getListed()
		{
			// A copy of the rows, the placeholder included when no codes are stored.
			return new ArrayList(dtcList.Items);
		}

		public void Attachzero(gotzerobtn sub)
		{
			subszero.Add(sub);
		}

		public void Remzero(gotzerobtn sub)
		{
			subszero.Remove(sub);
		}

		public void Notifyzero()
		{
			foreach (gotzerobtn sub in subszero) sub();
		}

		private void clearBtn_Click(System.Object sender, System.EventArgs e)
		{
			Notifyzero();
		}

		private void InitializeComponent()
		{
			this.dtcList = new System.Windows.Forms.ListBox();
			this.clearBtn = new System.Windows.Forms.Button();

			this.dtcList.Location = new System.Drawing.Point(8, 8);
			this.dtcList.Size = new System.Drawing.Size(224, 200);
			this.dtcList.HorizontalScrollbar = true;

			this.clearBtn.Location = new System.Drawing.Point(84, 216);
			this.clearBtn.Size = new System.Drawing.Size(72, 28);
			this.clearBtn.Text = "Clear";
			this.clearBtn.Click += new System.EventHandler(this.clearBtn_Click);

			this.Controls.Add(this.dtcList);
			this.Controls.Add(this.clearBtn);
			this.Text = "DTC";
		}
	}
}
