using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for GreddyBoostCalc.
    /// </summary>
    public class Greddy52mmBoostCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "GreddyBoost52" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("GreddyBoost52");
            if (ind == -1)
            {
                System.Console.WriteLine("GreddyBoost52 not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Already gauge pressure, so the altitude correction does not apply. Count 0 gives
            // -6.507 psig, about 29.4 gives 0, and 255 gives 49.95.
            float psig = vals[ind] * 0.22139196f - 6.507f;
            return convertPSIGToUnits(psig);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
