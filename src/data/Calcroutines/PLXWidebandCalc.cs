/*
 * Turns the PLX wideband channel into an air-fuel ratio along a straight line: counts become
 * volts, then each volt adds 2 to a base of 10.
 */
using System;

namespace drarono.data.Calcroutines
{
	public class PLXWidebandCalc : CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"PLX-WBO2"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("PLX-WBO2");
			if (ind == - 1)
			{
				System.Console.WriteLine("PLX-WBO2 not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Adding 0.5 rounds to the middle of the count, so raw 102 gives 102.5 / 51 ≈ 2.01 V,
			// about 14.02 AFR.
			float V_out = (vals[ind]+.5f) / 51;
			return V_out * 2 + 10;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
