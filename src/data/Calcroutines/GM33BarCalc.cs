/*
 * Converts the GM 3.3 bar sensor's raw TOC value to gauge pressure, using BasicPressureCalc for
 * units and altitude.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// GM 3.3 bar (333 kPa) MAP sensor, 0-5 V over 0-48.3 psia, on the 5 V input.
    /// </summary>
    public class GM33BarCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "GM333kPaSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("GM333kPaSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("GM333kPaSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // There is no 0.5 V offset here, and 9.666 is about 48.3 psia over 5 V. E.g. raw 51 is
            // 1 V, or 9.67 psia, which shows as about -10.2 inHg at sea level.
            float PSIA = vals[ind] / 51 * 9.666f;
            return convertPSIAToUnits(PSIA);
        }
        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
