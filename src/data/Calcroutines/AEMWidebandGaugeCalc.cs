using System;
using drarono.ecucomm;
using drarono.data.Calcroutines;

namespace drarono.data.Calcroutines
{
	  /**This class converts the output of an AEM WBO2 Gauge, for which the output is 10:1 to 18.1:1.
		* The manual for this product is available from http://www.aemelectronics.com/instructions/30-0300.pdf
		* The gauge outputs can be wired directly to an ECU, so the same gauge can
		* drive both a display and an ECU.
		*/
	public class AEMWidebandGaugeCalc : CalcRoutine
	{
		private static System.String[] reqLocs = new System.String[]{ECUMap.LOC_AEMWBO2GaugeSensor};
		private static float[] full_table = new float[]{0, 10, 0.16f, 10.32f, 0.31f, 10.62f, 0.47f, 10.94f, 0.62f, 11.24f, 0.78f, 11.56f, 0.94f, 11.88f, 1.09f, 12.18f, 1.25f, 12.5f, 1.40f, 12.8f, 1.56f, 13.12f, 1.72f, 13.44f, 1.87f, 13.74f, 2.03f, 14.06f, 2.18f, 14.36f, 2.34f, 14.68f, 2.5f, 15f, 2.65f, 15.3f, 2.81f, 15.62f, 2.96f, 15.92f, 3.12f, 16.24f, 3.27f, 16.54f, 3.43f, 16.86f, 3.59f, 17.18f, 3.74f, 17.48f, 3.9f, 17.8f, 4.05f, 18.1f};
		/// <summary>
		/// volt_table and ratio_table are parallel, 27 entries each, and volts must ascend for the
		/// search below.
		/// </summary>
		private static float[] volt_table = new float[]{0, 0.16f, 0.31f, 0.47f, 0.62f, 0.78f, 0.94f, 1.09f, 1.25f, 1.40f, 1.56f, 1.72f, 1.87f, 2.03f, 2.18f, 2.34f, 2.5f, 2.65f, 2.81f, 2.96f, 3.12f, 3.27f, 3.43f, 3.59f, 3.74f, 3.9f, 4.05f};
		private static float[] ratio_table = new float[]{10, 10.32f, 10.62f, 10.94f, 11.24f, 11.56f, 11.88f, 12.18f, 12.5f, 12.8f, 13.12f, 13.44f, 13.74f, 14.06f, 14.36f, 14.68f, 15f, 15.3f, 15.62f, 15.92f, 16.24f, 16.54f, 16.86f, 17.18f, 17.48f, 17.8f, 18.1f};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf(ECUMap.LOC_AEMWBO2GaugeSensor);
			if (ind == - 1)
			{
				System.Console.Error.WriteLine(ECUMap.LOC_AEMWBO2GaugeSensor + " not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			int i = 0;
			float V_out;
			V_out = vals[ind] / 51;
			//divide by 51 to convert A/D count into voltage 0-5v
			float AFR_ratio = 0f;
			int tableSize = volt_table.Length;
			int done = 0;
			
			// Stops at the first entry at or above V_out. i is then the upper end of the bracket.
			for (i = 0; i < tableSize; i++)
			{
				if (V_out == volt_table[i])
				{
					AFR_ratio = (float) ratio_table[i];
					done = 1;
					break;
				}
				else if (V_out < volt_table[i])
				{
					break;
				}
			}
			// Below the first entry the ratio is held at 10.
			if ((i == 0) & (done == 0))
			{
				AFR_ratio = ratio_table[0];
			}
			else if ((i == tableSize) & (done == 0))
			{
				AFR_ratio = ratio_table[tableSize - 1];
			}
			else if (done == 0)
			{
				// At 1.0 V the bracket is 0.94 V (11.88) to 1.09 V (12.18). The slope is 0.30 /
				// 0.15 = 2, giving 11.88 + 0.06 * 2 = 12.0.
				float rrSlope = (float) (ratio_table[i] - ratio_table[i - 1]) / (volt_table[i] - volt_table[i - 1]);
				AFR_ratio = ratio_table[i - 1] + (V_out - volt_table[i - 1]) * rrSlope;
			}
			return AFR_ratio;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
