/*
 * Derives a value from averaged air volume per revolution and RawMPR, both looked up by name in
 * setInfo. A missing column falls back to slot 0.
 */
using System;

namespace drarono.data.Calcroutines
{
    public class CompHzCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "AvgAirVolPerRevY", "RawMPR" };

        internal int airInd;
        internal int mprInd;
        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            airInd = toc.indexOf("AvgAirVolPerRevY");
            mprInd = toc.indexOf("RawMPR");

            if (airInd == -1)
            {
                System.Console.WriteLine("CompHzCalc: AvgAirVolPerRevY not present!");
                airInd = 0;
            }

            if (mprInd == -1)
            {
                System.Console.WriteLine("CompHzCalc: RawMPR not present!");
                mprInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // A zero RawMPR returns 0 instead of dividing. Otherwise, for example, air 10 and MPR
            // 100 give 10 * 804.4 / 100 = 80.44.
            return (vals[mprInd] == 0) ? 0 : vals[airInd] * 804.4f / vals[mprInd];
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
