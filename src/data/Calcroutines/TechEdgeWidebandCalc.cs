using System;
using drarono.ecucomm;

namespace drarono.data.Calcroutines
{
	/*
	 * AFR reported by the Techedge wideband sensor for engine management systems connected to the
	 * 0-5V output of the Techedge AFR sendux/anolog meter.
	 * AFR ratio's affixed into a smooth S curve. More details at www.techedgeeng.com.
	 * Datasheet found at http://www.techedgeeng.com/files/Tech%20Edge%20AFR%20Analog%20Interface%201%200.pdf
	 */
	public class TechEdgeWidebandCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"TechEdge-WBO2"};
		internal static readonly float[] ratio = new float[]{5.900f, 6.200f, 6.500f, 6.800f, 7.100f, 7.400f, 7.700f, 8.000f, 8.300f, 8.600f, 8.900f, 9.200f, 9.500f, 9.800f, 10.080f, 10.380f, 10.690f, 11.030f, 11.380f, 11.760f, 12.170f, 12.600f, 13.070f, 13.570f, 14.110f, 14.700f, 15.840f, 17.180f, 18.760f, 20.660f, 21.700f, 23.150f, 24.600f, 26.05f, 27.50f, 28.95f, 30.40f, 31.85f, 33.30f, 34.75f, 36.20f, 37.65f, 39.10f, 40.55f, 42.00f, 43.45f, 44.90f, 46.35f, 47.80f, 49.25f, 50.70f, 52.15f}; 
		internal int ind;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("TechEdge-WBO2");
			if (ind == - 1)
			{
				System.Console.WriteLine("TechEdge-WBO2 not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			float V_out = (vals[ind]+.5f) / 51;
			// The table holds one entry per 0.1 V starting at 0 V. Raw 255 gives 5.0098 V and
			// index 50, so index + 1 still fits within the 52 entries.
			int index = (int)(V_out * 10);
			float remainder = V_out - (float)index / 10;
			
			// Raw 100 gives 1.971 V, index 19 and remainder 0.071. The result is 11.76 + 0.41 *
			// 0.71 = 12.05.
			return ratio[index] + (ratio[index + 1] - ratio[index]) * remainder / 0.1f;
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
