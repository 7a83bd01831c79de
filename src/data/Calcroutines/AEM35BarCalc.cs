/*
 * Converts the AEM 3.5 bar sensor's raw TOC value to gauge pressure, using BasicPressureCalc for
 * units and altitude.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// AEM 3.5 bar MAP sensor, 0.5-4.5 V over 0-50.8 psia, on the 5 V input.
    /// </summary>
    public class AEM35BarCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "AEM35BarSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("AEM35BarSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("AEM35BarSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Raw/51 gives volts, e.g. raw 153 is 3 V, so (3 - 0.5) × 12.69 = 31.7 psia; 12.69 is
            // 50.8 psia over the 4 V span.
            float PSIA = (vals[ind] / 51 - 0.5f) * 12.69f;
            return convertPSIAToUnits(PSIA);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
