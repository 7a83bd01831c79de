/*
 * Uses the same arithmetic as RawHzCalc, but with the AvgAirVolPerRevZ column: air times 804.4,
 * divided by RawMPR. setInfo must resolve both columns before next is called.
 */
using System;
using drarono.ecucomm;

namespace drarono.data.Calcroutines
{
	public class SDHzCalc : CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"AvgAirVolPerRevZ", "RawMPR"};
		
		internal int airInd;
		internal int mprInd;
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			airInd = toc.indexOf("AvgAirVolPerRevZ");
			mprInd = toc.indexOf("RawMPR");
			if (airInd == - 1)
			{
				System.Console.WriteLine("SDHzCalc: AvgAirVolPerRevZ not present!");
				airInd = 0;
			}
			if (mprInd == - 1)
			{
				System.Console.WriteLine("SDHzCalc: RawMPR not present!");
				mprInd = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			// A RawMPR of 0 short-circuits to 0 to avoid dividing by zero; air 50 with RawMPR
			// 402.2 yields 50 * 804.4 / 402.2 = 100.
			if (vals[mprInd] == 0)
				return 0;
			return vals[airInd] * 804.4f / vals[mprInd];
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return reqLocs;
		}
	}
}
