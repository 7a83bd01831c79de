/*
 * Converts a raw offset coolant reading to a temperature through the shared CoolantTempCalc.interp
 * table. It interpolates within 16-count steps, subtracts 80, then hands the Celsius value to the
 * inherited unit conversion.
 */
using System;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	
	public class OffsetCoolantTempCalc : BasicTempCalc
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"OffsetCoolantTemp"};
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("OffsetCoolantTemp");
			if (ind == - 1)
			{
				System.Console.WriteLine("OffsetCoolantTemp not present!");
				ind = 0;
			}
		}
		
		public override float next(float[] vals)
		{
			int[] vd_coolant_temp_c = CoolantTempCalc.interp;
			// Raw / 16 picks the table row and raw % 16 sets how far to move toward the next row,
			// so raw 40 uses rows 2 and 3 at 8/16. Row i + 1 is read, so the raw value must stay
			// below 16 * (interp.Length - 1).
			int i = ((int) vals[ind]) / 16;
			float t = vd_coolant_temp_c[i] - vals[ind] % 16 * (vd_coolant_temp_c[i] - vd_coolant_temp_c[i + 1]) / 16 - 80;

			return convertToUnitsFromC(t);
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}

        public OffsetCoolantTempCalc()
        {
        }
    }
}
