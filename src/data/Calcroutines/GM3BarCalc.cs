/*
 * Converts a raw pressure sensor count to absolute pressure with one divisor, then to display
 * units via convertPSIAToUnits.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for GM3BarCalc.
    /// </summary>
    public class GM3BarCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "GM3BarSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("GM3BarSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("GM3BarSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Example: raw 82 gives 82 / 5.58 ≈ 14.7 PSIA, and raw 255 about 45.7.
            float MAP = (vals[ind] / 5.58f);
            return convertPSIAToUnits(MAP);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
