/*
 * Converts a raw intake reading to temperature. It interpolates a 17-point table spaced every 16
 * raw counts, subtracts 60, and converts to the chosen unit.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    public class IntakeTempCalc : BasicTempCalc
    {
        internal static readonly int[] interp = { 244, 176, 145, 128, 116, 106, 98, 90, 83, 76, 69, 62, 53, 43, 29, 1, 1 };

        internal static readonly string[] reqLocs = { "RawIntakeTemp" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("RawIntakeTemp");
            if (ind == -1)
            {
                System.Console.WriteLine("RawIntakeTemp not present!");
                ind = 0;
            }
        }

        override public float next(float[] vals)
        {
            int i = (int)vals[ind] / 16;
            // Example: raw 40 uses 145 and 128, giving 145 - 8 * 17 / 16 - 60 = 76.5 C.
            float cTemp = interp[i] - (vals[ind] % 16) * (interp[i] - interp[i + 1]) / 16 - 60;
            return convertToUnitsFromC(cTemp);
        }
        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }

    }
}
