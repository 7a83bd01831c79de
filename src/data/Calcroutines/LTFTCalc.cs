/*
 * Converts a byte from the column named at construction into a signed percentage centred on 128.
 * Slot 0 is used if that name is missing.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for LTFTCalc.
    /// </summary>
    public class LTFTCalc : CalcRoutine
    {
        internal int LTFTind;
        internal string[] reqLocs = new string[1];

        public LTFTCalc(System.String _addrName)
        {
            reqLocs[0] = _addrName;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            LTFTind = toc.indexOf(reqLocs[0]);
            if (LTFTind == -1)
            {
                System.Console.WriteLine(reqLocs[0] + " not present!");
                LTFTind = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // Each count is 100 / 512 ≈ 0.195 percent: raw 128 gives 0, 160 gives 6.25 and 96
            // gives -6.25.
            return (vals[LTFTind] - 128) * (float)(100.0 / 512);
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
