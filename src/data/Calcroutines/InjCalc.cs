/*
 * Reports the injector on-time column divided by 1000. Slot 0 is used when the column is missing,
 * and there is no state to reset.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for InjCalc.
    /// </summary>
    public class InjCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "InjOnTime" };

        internal int InjOnTimeind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            InjOnTimeind = toc.indexOf("InjOnTime");
            if (InjOnTimeind == -1)
            {
                System.Console.WriteLine("InjOnTime not present!");
                InjOnTimeind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {

            // Example: raw 2500 returns 2.5, and raw 700 returns 0.7.
            float InjSeconds = vals[InjOnTimeind] / 1000;

            return InjSeconds;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
