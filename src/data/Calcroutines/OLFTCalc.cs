/*
 * Adds two open-loop fuel trims from the sample row. setInfo must run first to find both columns,
 * falling back to column 0 with a console message if one is missing. next then turns each raw
 * byte, centred on 128, into a signed value and sums them.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	public class OLFTCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"OpenLoopEnrichment", "ManualOLFT"};
		internal int stockOLFTind;
		internal int manualOLFTind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			stockOLFTind = toc.indexOf("OpenLoopEnrichment");
			manualOLFTind = toc.indexOf("ManualOLFT");
			if (stockOLFTind == - 1)
			{
				System.Console.WriteLine("Stock OLFT not present!");
				stockOLFTind = 0;
			}
			if (manualOLFTind == - 1)
			{
				System.Console.WriteLine("Manual OLFT not present!");
				manualOLFTind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Stock steps are 0.78125 and manual steps half that, so raw 138 and 148 give
			// 10*0.78125 + 20*0.390625 = 15.625.
			return ((vals[stockOLFTind]-128) * .78125f) + ((vals[manualOLFTind]-128) * .390625f);
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
