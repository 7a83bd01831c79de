/*
 * Maps one wideband sensor column linearly to a ratio. Raw counts are read as volts by dividing by
 * 51, then scaled up from a base of 10.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for DynoJetWBCalc.
    /// </summary>
    public class DynoJetWBCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "DynoJet-WBO2" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("DynoJet-WBO2");
            if (ind == -1)
            {
                System.Console.WriteLine("DynoJet-WBO2 not present!");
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
            // Example: raw 127.5 is 2.5 V, giving 2.5 * 1.6 + 10 = 14.0; raw 0 gives 10.
            return volts * 1.6f + 10;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
