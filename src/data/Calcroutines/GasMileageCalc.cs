/*
 * Estimates fuel economy per sample from vehicle speed and an injector fuel term. The fuel term is
 * built as in AirFuelRatioCalc but without the fuel specific gravity factor. The edit panel reuses
 * AirFuelRatioCalc's injector descriptors, so both routines read the same property keys.
 * doPreloopReset must run before next to load them.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for GasMileageCalc.
    /// </summary>
    public class GasMileageCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "RawMPR", "LatestSpeed", "InjOnTime" };
        internal float injFlowRate;  // CCminute
        internal float injDeadTime;  // ms

        internal float injFlowRateAdj;  // lbm / s	
        internal int mprInd;
        internal int injInd;
        internal int speedInd;

        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = new System.Collections.ArrayList();
            ani.Add(AirFuelRatioCalc.InjFlowRateDesc);
            ani.Add(AirFuelRatioCalc.InjDeadTimeDesc);

            System.Collections.ArrayList v = new System.Collections.ArrayList();
            v.Add(new SimplePropertyEditPanel(ani));
            return v;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            mprInd = toc.indexOf("RawMPR");
            speedInd = toc.indexOf("LatestSpeed");
            injInd = toc.indexOf("InjOnTime");

            if (mprInd == -1)
            {
                System.Console.WriteLine("GasMileageCalc: RawMPR not present!");
                mprInd = 0;
            }

            if (speedInd == -1)
            {
                System.Console.WriteLine("GasMileageCalc: LatestSpeed not present!");
                speedInd = 0;
            }

            if (injInd == -1)
            {
                System.Console.WriteLine("GasMileageCalc: InjOnTime not present!");
                injInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            injFlowRate = CalcProps.getIntProperty("Injector.flowrate.ccmin", 450);
            injDeadTime = CalcProps.getIntProperty("Injector.deadtime.usesc", 0);
            // With the default 450 cc/min this is 7.5; unlike AirFuelRatioCalc, no gravity
            // multiplier is applied.
            injFlowRateAdj = injFlowRate / 60;
        }

        override public float next(float[] vals)
        {
            // 1 mi = 1.609344 Km
            float mpg = vals[speedInd] * 2 * .62125f;
            // mpg above is speed times 2 times .62125, close to 1 / 1.609344 from the mile note.
            float Fuelinjectorflow = injFlowRateAdj;
            // Same fuel term as AirFuelRatioCalc: on-time less 700 and the dead time, times .03125
            // over RawMPR, times injFlowRateAdj.
            float Offtime = Fuelinjectorflow * ((vals[injInd] - 700 - injDeadTime) * .03125f / vals[mprInd]);
            // A zero or negative fuel term returns the fixed 100 instead of dividing.
            if (Offtime <= 0)
                return 100;
            return mpg / Offtime / 6.309f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }

        public override bool hasPropertyEditPanels()
        {
            return true;
        }
    }
}
