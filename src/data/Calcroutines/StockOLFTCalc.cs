/*
 * Converts the raw OpenLoopEnrichment byte into a signed enrichment value centred on 128.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	public class StockOLFTCalc : CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"OpenLoopEnrichment"};
		internal int OLFTind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			OLFTind = toc.indexOf("OpenLoopEnrichment");
			if (OLFTind == - 1)
			{
				System.Console.WriteLine("OpenLoopEnrichment not present!");
				OLFTind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Each count is worth 0.78125 (100/128), spanning -100 at raw 0 to about +99.2 at raw
			// 255; raw 160 gives 25.
			return (vals[OLFTind] - 128) * 0.78125f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
