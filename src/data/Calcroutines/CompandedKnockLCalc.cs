/*
 * Expands a companded one-byte knock reading from a named column into a linear count. It holds the
 * last nonzero result, so a later zero sample keeps showing the previous value until the next
 * reset.
 */
using System;

namespace drarono.data.Calcroutines
{
    public class CompandedKnockLCalc : CalcRoutine
    {
        internal string addrName;
        internal string[] reqLocs = new string[1];
        internal int valInd;

        internal int savedKnock = 0;

        public CompandedKnockLCalc(System.String _addrName)
        {
            addrName = _addrName;
            reqLocs[0] = _addrName;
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
            savedKnock = 0;
        }

        override public float next(float[] vals)
        {
            // Values up to 0x66 are compressed: subtract 10, round up to even, then halve. For
            // example, 0x30 (48) gives 38, then 19.
            int value = (int)vals[valInd] & 0xFF;
            if (value <= 0x66)
            {
                value -= 10;
                if (value < 0) value = 0;
                value += value & 1;
                value /= 2;
            }
            else
            {
                // Above 0x66 the scale doubles: 0x70 (112) gives (112 - 79) * 2 = 66, and results
                // are capped at 255.
                value -= 0x4F;
                value *= 2;
                if (value > 255) value = 255;
            }
            if (value > 0)
                savedKnock = value;
            return savedKnock;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }
    }
}
