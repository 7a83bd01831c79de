/*
 * Derives power as torque times rpm over 5252 from an inner TorqueCalc and RPMCalc, for live
 * samples and for look-ahead by index. setInfo and reset pass through to both inner routines, with
 * allVals shared with them. The torque routine's edit panels are exposed as this routine's own.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for HorsepowerCalc.
    /// </summary>
    public class HorsepowerCalc : CalcRoutine
    {
        internal TorqueCalc TQCalc;
        internal RPMCalc revCalc;

        public HorsepowerCalc()
        {
            InitBlock();
        }

        private void InitBlock()
        {
            TQCalc = new TorqueCalc();
            revCalc = new RPMCalc();
        }


        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            return TQCalc.getPropertyEditPanels();
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            revCalc.setInfo(toc, desc);

            TQCalc.setInfo(toc, desc);
        }

        override protected void doPreloopReset()
        {
            revCalc.reset(allVals);
            TQCalc.reset(allVals);
        }

        override public float next(float[] vals)
        {
            float rpm = revCalc.next(vals);

            // Example: torque 300 at 5252 rpm gives 300; at 2626 rpm it gives 150.
            return TQCalc.next(vals) * rpm / 5252f;
        }

        override public float nextLookAhead(int index)
        {
            // The same index goes to both inner routines, so the two look-ahead values come from
            // one sample.
            float rpm = revCalc.nextLookAhead(index);

            return TQCalc.nextLookAhead(index) * rpm / 5252f;
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return RPMCalc.reqLocs;
        }

        public override bool hasPropertyEditPanels()
        {
            return true;
        }
    }
}
