/*
 * Converts a wideband sensor reading to a ratio by piecewise-linear interpolation between two
 * parallel 16-entry tables. Outside the table's voltage span it clamps to the end ratios.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for FJOWidebandCalc.
    /// </summary>
    public class FJOWidebandCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "FJO-WBO2" };

        /// <summary>
        /// Must stay ascending and the same length as ratio, because next scans it in order and
        /// indexes both tables with the same position.
        /// </summary>
        internal static readonly float[] volt_table = { 0.78f, 0.94f, 1.09f, 1.25f, 1.40f, 1.56f, 1.72f, 1.87f, 2.03f, 2.18f, 2.34f, 2.50f, 2.65f, 2.81f, 2.96f, 3.12f };
        internal static readonly float[] ratio = { 10.0f, 10.3f, 10.7f, 11.1f, 11.4f, 11.8f, 12.2f, 12.6f, 13.1f, 13.5f, 14.1f, 14.7f, 15.7f, 17.0f, 18.6f, 20.0f };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("FJO-WBO2");
            if (ind == -1)
            {
                System.Console.WriteLine("FJO-WBO2 not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            float volts = vals[ind] / 51;
            int tlen = volt_table.Length;

            // find where I belong in table
            int i;
            // Stops at the first entry above volts, so i ends as the upper neighbour; an exact
            // match returns its ratio at once.
            for (i = 0; i < tlen; i++)
            {
                if (volts == volt_table[i])
                    return ratio[i];
                if (volts < volt_table[i])
                    break;
            }

            // interpolate
            if (i == 0) return ratio[0];
            else if (i == tlen) return ratio[tlen - 1];
            else
            {
                // Example: 2.42 V lands between 2.34 and 2.50. The slope is (14.7 - 14.1) / 0.16 =
                // 3.75, so the result is 14.1 + 0.08 * 3.75 = 14.4.
                float slope = (ratio[i] - ratio[i - 1]) / (volt_table[i] - volt_table[i - 1]);
                return ratio[i - 1] + ((volts - volt_table[i - 1]) * slope);
            }
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
