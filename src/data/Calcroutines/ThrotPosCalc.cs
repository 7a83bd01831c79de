/*
 * Converts RawThrotPos into a throttle percentage, treating 32 counts as closed and 255 as fully
 * open.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class ThrotPosCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"RawThrotPos"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("RawThrotPos");
			if (ind == - 1)
			{
				System.Console.WriteLine("ThrotPosCalc: RawThrotPos not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// The 223-count span from 32 to 255 maps onto 0–100, so raw 143.5 gives 50; readings
			// outside the span are clamped to keep results between 0 and 100.
			float r = ((vals[ind] - 32) * 100) / 223;
			if (r < 0)
				r = 0;
			if (r > 100)
				r = 100;
			return r;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
