/*
 * Same formula as CompHzCalc, but fed from the AvgAirVolPerRev column: scaled air volume per
 * revolution over RawMPR. Missing names fall back to slot 0, and no state is kept between samples.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for FinalHzCalc.
    /// </summary>
    public class FinalHzCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "AvgAirVolPerRev", "RawMPR" };

        internal int airInd;
        internal int mprInd;
        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            airInd = toc.indexOf("AvgAirVolPerRev");
            mprInd = toc.indexOf("RawMPR");

            if (airInd == -1)
            {
                System.Console.WriteLine("FinalHzCalc: AvgAirVolPerRev not present!");
                airInd = 0;
            }

            if (mprInd == -1)
            {
                System.Console.WriteLine("FinalHzCalc: RawMPR not present!");
                mprInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // A zero RawMPR returns 0 rather than dividing; air 5 with MPR 40 gives 5 * 804.4 / 40
            // = 100.55.
            return (vals[mprInd] == 0) ? 0 : vals[airInd] * 804.4f / vals[mprInd];
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
