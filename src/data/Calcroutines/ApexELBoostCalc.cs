/*
 * Converts a raw boost sensor value to gauge pressure in display units. It uses one linear formula
 * above a voltage break point and another below it.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for ApexELBoostCalc.
    /// </summary>
    public class ApexELBoostCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "ApexELBoostSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("ApexELBoostSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("ApexELBoostSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // The raw value over 51 gives volts. At the 1.1488 V split both lines give about 0.70
            // PSIG, so the result does not jump between the two formulas.
            float boostVolts = vals[ind] / 51;
            float PSIG;
            if (boostVolts > 1.1488f)
                PSIG = 14.22f * (0.7194f * boostVolts - 0.7771f); // Pos boost
            else
                PSIG = 14.22f * (1.0989f * boostVolts - 1.2131f); // Neg vac
            return convertPSIGToUnits(PSIG);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
