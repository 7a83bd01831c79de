/*
 * Turns the raw short-term fuel trim byte into a signed value centred on 128.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class STFTCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"STFuelTrim"};
		internal int STFTind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			STFTind = toc.indexOf("STFuelTrim");
			if (STFTind == - 1)
			{
				System.Console.WriteLine("STFTind not present!");
				STFTind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Each count is worth 0.1953125 (25/128), so 128 gives 0, 0 gives -25 and 255 gives
			// about +24.8.
			return (vals[STFTind] - 128) * .1953125f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
