/*
 * Turns the raw battery voltage column into volts with a single scale factor and no offset. No
 * state is kept, so reset does nothing.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for BatVoltsCalc.
    /// </summary>
    public class BatVoltsCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "RawBatVolts" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawBatVolts");
            if (ind == -1)
            {
                System.Console.WriteLine("RawBatVolts not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        /// <summary>
        /// The factor fits the two points above: 150 * 0.073 = 10.95 and 203 * 0.073 = 14.82, close
        /// to 11.0 and 14.8.
        /// </summary>
        override public float next(float[] vals)
        {
            // 11.0 == 150, 14.8 == 203
            // (11.0 - 14.8) / (150-203)
            return vals[ind] * 0.073f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
