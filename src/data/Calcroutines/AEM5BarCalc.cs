/*
 * Converts the AEM 5 bar sensor's raw TOC value to gauge pressure, using BasicPressureCalc for
 * units and altitude.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// AEM 5 bar MAP sensor, 0.5-4.5 V over 0-72.5 psia, on the 5 V input.
    /// </summary>
    public class AEM5BarCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "AEM5BarSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("AEM5BarSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("AEM5BarSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Raw/51 gives volts, e.g. raw 102 is 2 V, so 1.5 × 18.13 = 27.2 psia; 18.13 is 72.5
            // psia over the 4 V span.
            float PSIA = (vals[ind] / 51 - 0.5f) * 18.13f;
            return convertPSIAToUnits(PSIA);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
