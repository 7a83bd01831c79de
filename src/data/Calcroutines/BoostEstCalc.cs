/*
 * Estimates boost from airflow per revolution rather than from a pressure sensor. It scales that
 * airflow for the chosen engine displacement and adds an altitude term before converting to
 * display units. The inner AirflowPerRevCalc supplies both the columns and the values, and it is
 * set up and reset through this object.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Summary description for BoostEstCalc.
    /// </summary>
    public class BoostEstCalc : BasicPressureCalc
    {

        internal AirflowPerRevCalc aprCalc;
        internal float displacement = 2.0f;

        public BoostEstCalc()
        {
            InitBlock();
        }
        private void InitBlock()
        {
            aprCalc = new AirflowPerRevCalc();
        }

        /// <summary>
        /// Appends a displacement chooser panel after the panels the base pressure class provides.
        /// </summary>
        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = base.getPropertyEditPanels();

            System.Collections.ArrayList ani1 = new System.Collections.ArrayList();
            ComboPropertyDesc cPropertyDesc = new ComboPropertyDesc("Displacement", "Displacement.liter");
            cPropertyDesc.addOption("2.0");
            cPropertyDesc.addOption("2.3");
            cPropertyDesc.addOption("2.4");
            cPropertyDesc.setDefaultSelectValue(CalcProps.DISPLACEMENT_DEFAULT_VALUE);
            ani1.Add(cPropertyDesc);
            ani.Add(new SimplePropertyEditPanel(ani1));

            return ani;
        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            aprCalc.setInfo(toc, desc);
        }

        override protected void doPreloopReset()
        {
            base.doPreloopReset();
            displacement = CalcProps.getFloatProperty("Displacement.liter", 2.0f);
            aprCalc.reset();
        }

        override public float next(float[] vals)
        {
            float airPerRev = aprCalc.next(vals);
            float PSIG = airPerRev * 13.0f;
            // Scaled relative to 2.0 liters: an air-per-rev value of 1.0 gives 13 at 2.0 and 13 *
            // 2 / 2.4 ≈ 10.8 at 2.4.
            PSIG = PSIG * 2.0f / displacement;
            PSIG = PSIG + 14.7f * (1 - altitudeCorrection);
            return convertPSIAToUnits(PSIG);
        }

        override public System.String[] getReqLocs(int ecuid)
        {
            return aprCalc.getReqLocs(ecuid);
        }
    }
}
