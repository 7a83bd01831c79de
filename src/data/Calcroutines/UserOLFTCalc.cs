/*
 * Converts the raw ManualOLFT byte into a signed trim centred on 128.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class UserOLFTCalc : CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"ManualOLFT"};
		internal int OLFTind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			OLFTind = toc.indexOf("ManualOLFT");
			if (OLFTind == - 1)
			{
				System.Console.WriteLine("ManualOLFT not present!");
				OLFTind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Each count is worth 0.390625 (50/128), half the stock OLFT step, so raw 0 gives -50
			// and raw 192 gives 25.
			return (vals[OLFTind] - 128) * .390625f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
