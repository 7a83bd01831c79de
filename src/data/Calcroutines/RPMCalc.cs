/*
 * Derives engine speed from the RawMPR column by dividing a fixed constant by it, so a larger
 * RawMPR gives a lower RPM.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class RPMCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"RawMPR"};
		internal int RawMPRind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			RawMPRind = toc.indexOf("RawMPR");
			if (RawMPRind == - 1)
			{
				System.Console.WriteLine("RawMPR not present!");
				RawMPRind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Readings of 32767 or more are reported as 0 RPM instead of being divided; otherwise
			// raw 1500 gives 3750000 / 1500 = 2500.
			if (vals[RawMPRind] >= 32767)
				return 0;
			return 3750000 / vals[RawMPRind];
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
