using System;
using drarono.ecucomm;

namespace drarono.data.Calcroutines
{
	/*
	 * AFR reported by the AEM UEGO wideband controller on its 0-5V linear output
	 * (7.31:1 at 0 V to 19.19:1 at 5 V).
	 */
	public class AEMWidebandCalc : CalcRoutine
	{
		private static System.String[] reqLocs = new System.String[]{ECUMap.LOC_AEMWBO2Sensor};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf(ECUMap.LOC_AEMWBO2Sensor);
			// If the location is absent, entry 0 is read instead and no error is thrown.
			if (ind == - 1)
			{
				System.Console.Error.WriteLine(ECUMap.LOC_AEMWBO2Sensor + " not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			float V_out = vals[ind] / 51;
			// 0 V gives 7.3125:1 and 5 V (255 counts) gives 2.375 * 5 + 7.3125 = 19.1875:1.
			return 2.375f * V_out + 7.3125f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
