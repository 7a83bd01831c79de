/*
 * Converts a raw pressure sensor count to absolute pressure through fixed factors, then to display
 * units via convertPSIAToUnits.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for 4BarCalc.
    /// </summary>
    public class FourBarCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "FourBarSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("FourBarSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("FourBarSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Example: full-scale 255 gives 10 / 16.81 * 112.8 ≈ 67.1 PSIA.
            float PSIA = vals[ind] * 10 / 16.81f / 255 * 112.8f;
            return convertPSIAToUnits(PSIA);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
