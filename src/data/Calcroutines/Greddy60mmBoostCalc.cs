using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for GreddyBoost60Calc.
    /// </summary>
    public class Greddy60mmBoostCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "GreddyBoost60" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("GreddyBoost60");
            if (ind == -1)
            {
                System.Console.WriteLine("GreddyBoost60 not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            float volts = vals[ind] / 51;
            // 1.4945 V reads 0 psig at 0.0679 V per psi. 0 V gives about -22.0, and 5 V gives
            // about 51.6.
            float psig = (volts - 1.4945f) / 0.0679f;
            return convertPSIGToUnits(psig);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
