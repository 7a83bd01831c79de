/*
 * Scales the raw knock retard byte linearly onto a 0 to 90 range, with no state kept between
 * samples.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for KnockRetardCalc.
    /// </summary>
    public class KnockRetardCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "KnockRetard" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("KnockRetard");
            if (ind == -1)
            {
                System.Console.WriteLine("KnockRetard not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // Divides first in float, so raw 255 gives 90, raw 17 gives 6 and raw 0 gives 0.
            return vals[ind] / 255 * 90;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
