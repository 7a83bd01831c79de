/*
 * Reports one flag from a named raw column as 1 or 0, optionally inverted. It offers its column
 * only for the ECU ids it was built with.
 */
using System;

namespace drarono.data.Calcroutines
{
    public class BitCalc : CalcRoutine
    {
        internal string addrName;
        internal string[] reqLocs = new string[1];
        /// <summary>
        /// Bit set of ECU ids; getReqLocs returns null for any id whose bits are not all contained
        /// here.
        /// </summary>
        internal int ecuids;
        internal int valInd;
        internal int mask;
        internal bool negate;

        /// <summary>
        /// Pass as _negate to invert the reported bit.
        /// </summary>
        public const bool NEG = true;

        public BitCalc(int _ecuids, System.String _addrName, int _mask)
        {
            ecuids = _ecuids;
            reqLocs[0] = _addrName;
            addrName = _addrName;
            mask = _mask;
            negate = false;
        }

        public BitCalc(int _ecuids, System.String _addrName, int _mask, bool _negate)
        {
            ecuids = _ecuids;
            addrName = reqLocs[0] = _addrName;
            mask = _mask;
            negate = _negate;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            valInd = toc.indexOf(addrName);
            if (valInd == -1)
            {
                System.Console.WriteLine(addrName + " not present!");
                valInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            // True only when every bit of mask is set; with mask 0x06, a value of 0x07 gives true
            // and 0x04 gives false.
            bool bitVal = ((Convert.ToInt32(vals[valInd]) & mask) == mask);
            if (negate)
                bitVal = !bitVal;
            return (bitVal ? 1 : 0);
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            if ((ecuids & ecuid) != ecuid)
                return null;
            return reqLocs;
        }
    }
}
