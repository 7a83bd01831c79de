/*
 * Converts the ECU's ignition delay byte into timing advance, choosing which column to read by ECU
 * generation.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class TimingAdvCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs2G = new System.String[]{"AdjToolIgnDelay"};
		internal static readonly System.String[] reqLocs1G = new System.String[]{"ToolIgnDelay"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			System.String loc = "ToolIgnDelay";
			// Any bit shared with ALL_2G_ECU_IDS selects the adjusted column. getReqLocs makes the
			// same test, so the column requested and the column looked up agree.
			if ((toc.getECUID() & ECUMap.ALL_2G_ECU_IDS) != 0)
				loc = "AdjToolIgnDelay";
			ind = toc.indexOf(loc);
			if (ind == - 1)
			{
				System.Console.WriteLine(loc + " not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// Raw 0 gives 61.5 and raw 255 gives -28.5; raw 51 gives 61.5 - 0.2 * 90 = 43.5.
			return 61.5f - (vals[ind] / 255) * 90;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			if ((ecuid & ECUMap.ALL_2G_ECU_IDS) != 0)
				return reqLocs2G;
			else
				return reqLocs1G;
		}
	}
}
