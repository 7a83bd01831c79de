/*
 * Estimates an air-fuel ratio for each sample by dividing a band-corrected airflow from an inner
 * AirflowCalc by a fuel term. The fuel term is built from injector on-time, RawMPR and user-set
 * injector properties. setInfo resolves column indexes for both this object and the inner
 * AirflowCalc. doPreloopReset must run before next, because it loads the properties and computes
 * injFlowRateAdj. GasMileageCalc reuses the static injector descriptors, so their keys are shared.
 */
using System;
using drarono;

namespace drarono.data.Calcroutines
{
    public class AirFuelRatioCalc : CalcRoutine
    {

        internal static readonly string[] reqLocs = { "TBCrctdAirVolPerRev", "InjOnTime", "RawMPR" };

        /// <summary>
        /// Inner airflow routine; it receives this object's setInfo and reset calls and supplies
        /// nextGramsPerSec to next.
        /// </summary>
        internal AirflowCalc gpsCalc;
        internal float injFlowRate;  // CCminute
        internal float injDeadTime;  // ms
        internal float fuelSG;

        internal float injFlowRateAdj;  // lbm / s
        internal int injInd;
        internal int mprInd;

        public AirFuelRatioCalc()
        {
            InitBlock();
        }
        private void InitBlock()
        {
            gpsCalc = new AirflowCalc();
        }

        /// <summary>
        /// Builds one edit panel with the three descriptors, whose keys match the keys
        /// doPreloopReset reads.
        /// </summary>
        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = new System.Collections.ArrayList();
            ani.Add(InjFlowRateDesc);
            ani.Add(InjDeadTimeDesc);
            ani.Add(SGDesc);

            System.Collections.ArrayList v = new System.Collections.ArrayList();
            v.Add(new SimplePropertyEditPanel(ani));
            return v;
        }

        /// <summary>
        /// A new descriptor is created on each get; its key and its default of 450 must stay in
        /// step with doPreloopReset here and in GasMileageCalc.
        /// </summary>
        public static IntPropertyDesc InjFlowRateDesc
        {
            get
            {
                IntPropertyDesc iPropertyDesc = new IntPropertyDesc("Injector flow rate", "Injector.flowrate.ccmin");
                iPropertyDesc.DefaultValue = 450;
                iPropertyDesc.MaxLength = 4;
                iPropertyDesc.MaxValue = 1200;
                iPropertyDesc.MinValue = 350;
                iPropertyDesc.Units = "cc/min";
                return iPropertyDesc;
            }

        }

        public static IntPropertyDesc InjDeadTimeDesc
        {
            get
            {
                IntPropertyDesc iPropertyDesc = new IntPropertyDesc("Deadtime", "Injector.deadtime.usesc");
                iPropertyDesc.DefaultValue = 0;
                iPropertyDesc.MaxLength = 3;
                iPropertyDesc.MaxValue = 999;
                iPropertyDesc.MinValue = 0;
                iPropertyDesc.Units = "usecs";
                return iPropertyDesc;
            }

        }

        public static FloatPropertyDesc SGDesc
        {
            get
            {
                FloatPropertyDesc fPropertyDesc = new FloatPropertyDesc("Fuel specific gravity", "Fuel.sg");
                fPropertyDesc.DefaultValue = 0.76f;
                fPropertyDesc.MaxLength = 4;
                fPropertyDesc.MaxValue = 1.0f;
                fPropertyDesc.MinValue = .5f;
                return fPropertyDesc;
            }

        }

        public override void setInfo(TOC toc, DisplayDesc desc)
        {
            gpsCalc.setInfo(toc, desc);
            mprInd = toc.indexOf("RawMPR");
            injInd = toc.indexOf("InjOnTime");

            if (mprInd == -1)
            {
                System.Console.WriteLine("AFCalc: RawMPR not present!");
                mprInd = 0;
            }

            if (injInd == -1)
            {
                System.Console.WriteLine("AFCalc: InjOnTime not present!");
                injInd = 0;
            }
        }

        override protected void doPreloopReset()
        {
            gpsCalc.reset();
            injFlowRate = CalcProps.getIntProperty("Injector.flowrate.ccmin", 450);
            injDeadTime = CalcProps.getIntProperty("Injector.deadtime.usesc", 0);
            fuelSG = CalcProps.getFloatProperty("Fuel.sg", 0.76f);

            // The division happens before fuelSG is applied; with the defaults, 450 / 60 * 0.76 =
            // 5.7.
            injFlowRateAdj = injFlowRate / 60 * fuelSG;
        }

        /// <summary>
        /// One correction factor per 50-unit band of grams per second; next interpolates between
        /// neighbouring entries.
        /// </summary>
        protected internal static readonly float[] adjusts = new float[] { 1.11f, 1.03f, 1.09f, 1.10f, 1.12f, 1.11f, 1.06f, 1.06f };

        public override float next(float[] vals)
        {
            /**
             * AF = ((Airflow_pervsec) / (fuel injector flow * (off time * .03125/MPR)));
             * Airflow_persec = ((1.08*Tb_crctd_apr)/4.47) * 2 * (rpm/60);
             * fuel_injector_flow = (450 cc per min * .76 (sg fuel) / 60)= 5.7lbm/sec
             * Off time = ((Injonset(ms) - 0.7 (strt_ot))*.03125/MPR 
             *
             */

            float Airflowpersec2 = gpsCalc.nextGramsPerSec(vals);
            // Picks the 50-unit band. Example: 120 g/s gives band 2 and f = 20, so the factor is
            // 1.09 + (1.10 - 1.09) * 20 / 50 = 1.094.
            int Airflowpersec2Int = (int)(Airflowpersec2 / 50);
            // Band 7 and above (350 or more) use adjusts[7] alone, which keeps adjusts[band + 1]
            // inside the eight entries.
            if (Airflowpersec2Int >= 7)
                Airflowpersec2 *= adjusts[7];
            else
            {
                float f = Airflowpersec2 - Airflowpersec2Int * 50;
                Airflowpersec2 *= adjusts[Airflowpersec2Int] + (adjusts[(Airflowpersec2Int + 1)] - adjusts[Airflowpersec2Int]) * f / 50;
            }
            Airflowpersec2 /= 4.47f;
            float Fuelinjectorflow = injFlowRateAdj;
            // Subtracts the fixed 700 and the dead-time property from the on-time, then scales by
            // .03125 over RawMPR.
            float f1 = ((vals[injInd] - 700 - injDeadTime) * .03125f / vals[mprInd]);
            float Offtime = Fuelinjectorflow * f1;
            // A zero or negative fuel term, for instance an on-time at or below 700 plus dead
            // time, returns the fixed 100 instead of dividing.
            if (Offtime <= 0)
                return 100.0f;

            return Airflowpersec2 / Offtime;

        }

        public override System.String[] getReqLocs(int ecuid)
        {
            return reqLocs;
        }

        public override bool hasPropertyEditPanels()
        {
            return true;
        }


    }
}
