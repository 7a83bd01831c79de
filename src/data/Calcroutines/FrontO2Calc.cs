/*
 * Reports the raw O2 sensor column as volts by dividing by 51, so raw 255 reads 5.0 V and raw 23
 * about 0.45 V. There is no state to reset.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for FrontO2Calc.
    /// </summary>
    public class FrontO2Calc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "RawFrO2Volts" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawFrO2Volts");
            if (ind == -1)
            {
                System.Console.WriteLine("RawFrO2Volts not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            float volts = vals[ind] / 51;
            return volts;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
