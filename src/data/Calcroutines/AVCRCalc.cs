/*
 * Turns one raw sensor value into pressure. setInfo finds the value by name in the TOC, and a
 * missing name falls back to slot 0. The pressure is passed through convertPSIAToUnits for
 * display.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for AVCRCalc.
    /// </summary>
    public class AVCRCalc : BasicPressureCalc
    {
        internal static readonly string[] reqLocs = { "AVCRSensor" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("AVCRSensor");
            if (ind == -1)
            {
                System.Console.WriteLine("AVCRSensor not present!");
                ind = 0;
            }
        }

        protected internal void doPreloopReset()
        {
            // no props right now
        }

        override public float next(float[] vals)
        {
            // Example: raw 148 gives (148 - 78) / 3.5 = 20 PSIG, before the altitude-scaled 14.696
            // is added.
            float PSIG = (vals[ind] - 78.0f) / 3.5f;
            float PSIA = PSIG + 14.696f * altitudeCorrection;
            return convertPSIAToUnits(PSIA);
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
