using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Grams of air per engine revolution, from the throttle-body corrected air volume per rev
    /// (a 16 bit value counting 1/256 g).
    /// </summary>
    public class AirflowPerRevCalc : CalcRoutine
    {
        internal static readonly string[] reqLocs = { "TBCrctdAirVolPerRev" };

        internal int ind;

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            ind = toc.indexOf("TBCrctdAirVolPerRev");
            // If the location is absent, entry 0 is read instead and no error is thrown.
            if (ind == -1)
            {
                System.Console.WriteLine("TBCrctdAirVolPerRev not present!");
                ind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // 384 counts is 384 / 256 = 1.5 g.
            return vals[ind] / 256f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
