/*
 * Placeholder routine that needs no columns, keeps no state and yields 0 for every sample.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for DummyCalc.
    /// </summary>
    public class DummyCalc : CalcRoutine
    {
        /// <summary>
        /// Empty, so callers asking for required columns get nothing to fetch rather than null.
        /// </summary>
        internal static readonly string[] reqLocs = { };

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            // nothing needed			
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            return 0.0f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
