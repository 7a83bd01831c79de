/*
 * Computes a scaled ratio of injector on-time to RawMPR. Both columns are located by name in
 * setInfo, and slot 0 is used for any missing name. No state is kept between samples.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for DutyCycleCalc.
    /// </summary>
    public class DutyCycleCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "InjOnTime", "RawMPR" };

        internal int injInd;
        internal int mprInd;
        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            injInd = toc.indexOf("InjOnTime");
            mprInd = toc.indexOf("RawMPR");

            if (injInd == -1)
            {
                System.Console.WriteLine("DutyCycleCalc: InjOnTime not present!");
                injInd = 0;
            }

            if (mprInd == -1)
            {
                System.Console.WriteLine("DutyCycleCalc: RawMPR not present!");
                mprInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // A zero RawMPR yields 0. Otherwise, for example, on-time 2000 and MPR 100 give 2000 *
            // 3.125 / 100 = 62.5.
            return (vals[mprInd] == 0) ? 0 : vals[injInd] * 3.125f / vals[mprInd];
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
