/*
 * Reports the throttle sensor as a voltage by scaling the RawThrotPos byte linearly from 0–255
 * counts onto 0–5 V.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class TPSVoltsCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"RawThrotPos"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("RawThrotPos");
			if (ind == - 1)
			{
				System.Console.WriteLine("TPSVoltsCalc: RawThrotPos not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Raw 255 maps to 5 V and raw 51 to 1 V.
			float V_out = vals[ind] * 5 / 255;
			return V_out;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
