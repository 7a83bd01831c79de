/*
 * Converts the raw rear oxygen sensor byte to volts by dividing by 51, which maps 0–255 counts
 * onto 0–5 V, so 102 becomes 2.0 V. If the column is missing, column 0 is read instead.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	public class RearO2Calc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"RawRrO2Volts"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("RawRrO2Volts");
			if (ind == - 1)
			{
				System.Console.WriteLine("RawRrO2Volts not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			return vals[ind] / 51;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
