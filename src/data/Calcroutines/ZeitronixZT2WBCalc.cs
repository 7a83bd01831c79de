using System;
using drarono.ecucomm;
using drarono.data.Calcroutines;
namespace drarono.data.Calcroutines
{
	/*
	 * AFR reported by the Zeitronix ZT2 wideband sensor for engine management systems connected to the
	 * 0.15-3.27V output jack on the ZT2.  The manual for this product is available from 
	 * www.zeitronix.com/ZT2.html.  The field values for the EMS should also be in this vicinity.
	 * For non-linear EMS output field conversion, points from the Zeitronix ZT2 v1.1 manual were entered
	 * into an array and these internal field Volts points are used to convert the input volts to AFR ratio.
	 */

		// the page numbers listed below reference the ZT2 v1.1 manual pdf (January 2010).

	public class ZeitronixZT2WBCalc : CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"ZT2-WBO2"};
		//volt_table = Vin, where Vin is the ZT2 field output levels in volts at index
		//the first index should be 0.15V and the final index must be 3.27V
		internal static readonly float[] volt_table = new float[]{0.15f, 0.31f, 0.46f, 0.62f, 0.78f, 0.93f, 1.09f, 1.24f, 1.40f, 1.56f, 1.71f, 1.87f, 2.02f, 2.18f, 2.34f, 2.50f, 2.65f, 2.80f, 2.96f, 3.00f, 3.12f, 3.27f}; //pg20
		//ratio = AFR ratio in AFR at index where volt_table and ratio are related
		//first index should be 9.7AFR if lower limit is 0.15V
		internal static readonly float[] ratio = new float[]{9.7f, 9.9f, 10.1f, 10.3f, 10.5f, 10.7f, 11.0f, 11.4f, 11.7f, 12.1f, 12.4f, 12.8f, 13.2f, 13.7f, 14.2f, 14.7f, 15.6f, 16.9f, 18.5f, 18.8f, 19.9f, 21.2f}; 
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("ZT2-WBO2");
			if (ind == - 1)
			{
				System.Console.WriteLine("ZT2-WBO2 not present!");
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
			//divide by 51 to convert A/D count into voltage 0-5v
			V_out = vals[ind] / 51;
			float AFR_ratio = 0f;
			// The scan needs volt_table in ascending order and ratio of the same length.
			int tableSize = volt_table.Length;
			int done  = 0;
			
			// Stops at the first table voltage at or above V_out. An exact hit takes that ratio
			// directly.
			for (i = 0; i < tableSize; i++)
			   {
					if(V_out == volt_table[i])
					{
						AFR_ratio = (float) ratio[i];
						done = 1;
						break;
					}
					else if(V_out < volt_table[i])
					{
						break; 
					}
					
				}
			    // i stays 0 only below 0.15 V, which clamps to 9.7. Running past the table means
			    // above 3.27 V, which clamps to 21.2.
			    if ((i == 0) & (done == 0))
			    {
				AFR_ratio = ratio[0];
			}			
			else if ((i == tableSize)& (done == 0))
		    {				
				AFR_ratio = ratio[tableSize - 1];
			}
			else if (done == 0)
			{
				// Linear between neighbours. Raw 100 gives 1.961 V, between 1.87 and 2.02, so 12.8
				// + 0.091 * (0.4 / 0.15) = 13.04.
				float rrSlope = (float) (ratio[i] - ratio[i - 1])/(volt_table[i] - volt_table[i - 1]);
				AFR_ratio = (float) ratio[i - 1] + (V_out - volt_table[i - 1]) * rrSlope;				
			}
			return AFR_ratio;
		
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
