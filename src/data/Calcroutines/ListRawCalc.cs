/*
 * Passes through the raw value of the single column named at construction, unchanged, so any TOC
 * entry can be shown as it is.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for ListRawCalc.
    /// </summary>
    public class ListRawCalc : CalcRoutine
    {
        internal string[] reqLocs = new string[1];
        /// <summary>
        /// Set by setInfo; it stays 0 before setInfo and when the name is missing, so next then
        /// reads the first column.
        /// </summary>
        internal int myIndx;

        public ListRawCalc(System.String _addrName)
        {
            reqLocs[0] = _addrName;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            myIndx = toc.indexOf(reqLocs[0]);
            if (myIndx == -1)
            {
                System.Console.WriteLine(reqLocs[0] + " not present!");
                myIndx = 0;
            }
        }

        override protected void doPreloopReset()
        {
            // nothing needed
        }

        override public float next(float[] vals)
        {
            return vals[myIndx];
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
