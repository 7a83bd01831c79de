/*
 * Converts a raw coolant reading to temperature. It interpolates linearly in a 17-point table
 * spaced every 16 raw counts, subtracts 80, and converts to the chosen unit.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for CoolantTempCalc.
    /// </summary>
    public class CoolantTempCalc : BasicTempCalc
    {
        internal static readonly int[] interp = { 238, 190, 160, 144, 132, 123, 115, 108, 101, 95, 88, 81, 73, 64, 51, 21, 21 };

        internal static readonly string[] reqLocs = { "RawCoolantTemp" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawCoolantTemp");
            if (ind == -1)
            {
                System.Console.WriteLine("RawCoolantTemp not present!");
                ind = 0;
            }
        }

        override public float next(float[] vals)
        {
            int i = (int)vals[ind] / 16;
            // Example: raw 40 uses entries 2 and 3, giving 160 - 8 * 16 / 16 - 80 = 72 C. Raw
            // values 0 to 255 keep interp[i + 1] in range.
            float cTemp = interp[i] - (vals[ind] % 16) * (interp[i] - interp[i + 1]) / 16 - 80;
            return convertToUnitsFromC(cTemp);
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }

    }
}
