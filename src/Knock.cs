using System;
using System.Windows.Forms;

namespace drarono
{
	/// <summary>Displays and allows changing the knock table: 2 values.</summary>
	public class Knock : TuningDialog
	{
		public Knock() : base("Knock", "Knock settings")
		{
			addRows("Knock", 2, 0, 255);
			show();
		}
	}
}
