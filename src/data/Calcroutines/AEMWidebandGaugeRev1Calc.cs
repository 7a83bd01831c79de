using System;
using drarono.ecucomm;

namespace drarono.data.Calcroutines
{
	/*
	 * AFR reported by the first revision of the AEM WBO2 gauge, whose 0-5V output runs
	 * linearly over the gauge's 10:1 to 18.1:1 range.
	 */
	public class AEMWidebandGaugeRev1Calc : CalcRoutine
	{
		private static System.String[] reqLocs = new System.String[]{ECUMap.LOC_AEMWBO2GaugeR1Sensor};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf(ECUMap.LOC_AEMWBO2GaugeR1Sensor);
			if (ind == - 1)
			{
				System.Console.Error.WriteLine(ECUMap.LOC_AEMWBO2GaugeR1Sensor + " not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			float V_out = vals[ind] / 51;
			// 0 V gives 10:1, 2.5 V gives 14.05:1 and 5 V gives 18.1:1.
			return 10f + V_out * 8.1f / 5f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
