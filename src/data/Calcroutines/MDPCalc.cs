/*
 * Converts a raw pressure sensor count to gauge pressure. Positive values are reported as they
 * are, and negative ones are rescaled by 29.921 / 14.696. The number is returned directly, without
 * the unit conversion the pressure routines above apply.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for MDPCalc.
    /// </summary>
    public class MDPCalc : CalcRoutine
    {

        internal static readonly string[] reqLocs = { "RawMDPSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawMDPSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("RawMDPSensor not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            float PSIA = vals[ind] / 5.52f + 0.15f;
            float PSIG = PSIA - 14.696f;
            // Example: raw 55.2 gives 10.15 PSIA and -4.546 PSIG, which is rescaled to about
            // -9.26.
            if (PSIG < 0)
            {
                PSIG = PSIG * 29.921f / 14.696f;
            }
            return PSIG;
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
