/*
 * Scales the raw barometric pressure column linearly with fixed factors. No state is kept, so
 * reset has nothing to do.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for BaroCalc.
    /// </summary>
    public class BaroCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "RawBaroPress" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawBaroPress");
            if (ind == -1)
            {
                System.Console.WriteLine("RawBaroPress not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // Example: raw 100 gives 100 * 0.146 + 0.11 = 14.71; no unit conversion is applied to
            // the result.
            return vals[ind] * 0.146f + 0.11f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
