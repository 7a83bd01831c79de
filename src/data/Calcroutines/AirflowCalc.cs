/*
 * Computes mass airflow by multiplying AirflowPerRevCalc's grams per rev by RPMCalc's value and
 * dividing by 60, then converting to lb/min unless grams are chosen. setInfo and doPreloopReset
 * pass straight through to the two inner calcs. doPreloopReset also reads the units and the
 * maximum from CalcProps, so next and getPreferredMax depend on it having run.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Airflow into the engine: air per rev times revs per second, shown in g/s or lb/min.
    /// </summary>
    public class AirflowCalc : CalcRoutine
    {
        /// <summary>
        /// Returned by getReqLocs for every ecuid.
        /// </summary>
        internal static readonly string[] reqLocs = { "TBCrctdAirVolPerRev", "RawMPR" };

        internal AirflowPerRevCalc aprCalc;
        internal RPMCalc revCalc;
        internal bool doGrams;
        /// <summary>
        /// Stays 0, and so does getPreferredMax, until doPreloopReset reads the setting.
        /// </summary>
        internal int maxAirflow;

        public AirflowCalc()
        {
            InitBlock();
        }
        private void InitBlock()
        {
            aprCalc = new AirflowPerRevCalc();
            revCalc = new RPMCalc();
        }

        public override System.String getUnits()
        {
            return doGrams ? "g/s" : "lb/min";
        }

        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = new System.Collections.ArrayList();
            ComboPropertyDesc cPropertyDesc = new ComboPropertyDesc("Airflow units", CalcProps.AIRFLOW_MASS_UNITS_PROPNAME);
            cPropertyDesc.addOption(CalcProps.AIRFLOW_MASS_UNITS_GRAM_VALUE);
            cPropertyDesc.addOption(CalcProps.AIRFLOW_MASS_UNITS_POUND_VALUE);
            cPropertyDesc.setDefaultSelectValue(CalcProps.AIRFLOW_MASS_UNITS_DEFAULT_VALUE);
            ani.Add(cPropertyDesc);

            IntPropertyDesc iPropertyDesc = new IntPropertyDesc("Maximum airflow", CalcProps.AIRFLOW_MAX_PROPNAME);
            iPropertyDesc.DefaultValue = CalcProps.AIRFLOW_MAX_DEFAULT_VALUE;
            iPropertyDesc.MaxLength = 4;
            // The user may enter 1 to 1000, up to four digits, in whichever airflow units are
            // chosen, which are the units next returns.
            iPropertyDesc.MaxValue = 1000;
            iPropertyDesc.MinValue = 1;
            iPropertyDesc.UnitsPropName = CalcProps.AIRFLOW_MASS_UNITS_PROPNAME;
            iPropertyDesc.UnitsPropDefault = CalcProps.AIRFLOW_MASS_UNITS_DEFAULT_VALUE;
            ani.Add(iPropertyDesc);

            System.Collections.ArrayList v = new System.Collections.ArrayList();
            v.Add(new SimplePropertyEditPanel(ani));
            return v;
        }

        public override int getPreferredMax()
        {
            return maxAirflow;
        }

        public override int getPreferredMin()
        {
            return 0;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            // The inner calcs find their own TOC slots, and this class keeps none.
            aprCalc.setInfo(toc, desc);
            revCalc.setInfo(toc, desc);
        }

        override protected void doPreloopReset()
        {
            aprCalc.reset();
            revCalc.reset();
            // Any stored value other than the gram option, an unknown one included, selects
            // lb/min.
            doGrams = CalcProps.getProperty(CalcProps.AIRFLOW_MASS_UNITS_PROPNAME, CalcProps.AIRFLOW_MASS_UNITS_DEFAULT_VALUE).Equals(CalcProps.AIRFLOW_MASS_UNITS_GRAM_VALUE);
            maxAirflow = CalcProps.getIntProperty(CalcProps.AIRFLOW_MAX_PROPNAME, CalcProps.AIRFLOW_MAX_DEFAULT_VALUE);
        }

        public float nextGramsPerSec(float[] vals)
        {
            // E.g. 1.5 g/rev × 3000 / 60 = 75 g/s; the /60 turns a per-minute rev count into a
            // per-second one.
            return aprCalc.next(vals) * revCalc.next(vals) / 60f;
        }

        override public float next(float[] vals)
        {
            float gps = nextGramsPerSec(vals);
            // There are 453.59 g to the pound, e.g. 75 g/s × 60 / 453.59 ≈ 9.92 lb/min.
            return doGrams ? gps : gps * 60f / 453.59f;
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
