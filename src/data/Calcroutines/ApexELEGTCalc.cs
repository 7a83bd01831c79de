/*
 * Converts a raw temperature sensor value to degrees in the user's unit through a linear
 * volts-to-Celsius formula. It also widens the preferred display range to Celsius bounds of 235 to
 * 1300.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for ApexELEGTCalc.
    /// </summary>
    public class ApexELEGTCalc : BasicTempCalc
    {
        internal static readonly string[] reqLocs = { "ApexELEGTSensor" };

        internal int ind;

        /// <summary>
        /// 1300 C becomes 2372 F, and adding .5 before the int cast rounds the maximum up.
        /// </summary>
        public override int getPreferredMax()
        {
            return ((int)(convertToUnitsFromC(1300) + .5f));
        }

        public override int getPreferredMin()
        {
            return ((int)(convertToUnitsFromC(235) - .5f));
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("ApexELEGTSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("ApexELEGTSensor not present!");
                ind = 0;
            }
        }

        public override float next(float[] vals)
        {
            // Example: raw 102 is 2 V, giving 212.7659 * 2 + 235.1276 = about 660.7 C.
            float egtvalue = vals[ind] / 51;
            float egtC = 212.7659f * egtvalue + 235.1276f;
            return convertToUnitsFromC(egtC);
        }

        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
