/*
 * Shared conversion for the MAP sensor calcs. A subclass turns its raw value into psia and calls
 * convertPSIAToUnits, which subtracts the ambient pressure for the set altitude and converts the
 * gauge pressure into the chosen units. doPreloopReset reads the units and the altitude from
 * CalcProps; until it runs, the field defaults hold, which means sea level and the default units.
 */
using System;

namespace drarono.data.Calcroutines
{
    /// <summary>
    /// Base of the pressure sensors: shows gauge pressure in the chosen units (vacuum in -inHg when
    /// in psi), measured against the ambient pressure at the chosen altitude.
    /// </summary>
    public abstract class BasicPressureCalc : CalcRoutine
    {
        /// <summary>Ambient pressure at the chosen altitude, as a fraction of sea level.</summary>
        protected float altitudeCorrection = 1;
        protected internal string units = CalcProps.PRESSURE_UNITS_DEFAULT_VALUE;

        public override System.String getUnits()
        {
            // Only psi gets a split label, because convertPSIGToUnits gives vacuum in inHg and
            // boost in psi.
            return units.Equals(CalcProps.PRESSURE_UNITS_PSI_VALUE) ? "-inHg/+psi" : units;
        }

        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = new System.Collections.ArrayList();
            ani.Add(PressureUnitsDesc);
            ani.Add(AltitudeDesc);

            System.Collections.ArrayList v = new System.Collections.ArrayList();
            v.Add(new SimplePropertyEditPanel(ani));
            return v;
        }

        public static ComboPropertyDesc PressureUnitsDesc
        {
            get
            {
                ComboPropertyDesc cPropertyDesc = new ComboPropertyDesc("Pressure units", CalcProps.PRESSURE_UNITS_PROPNAME);
                cPropertyDesc.addOption(CalcProps.PRESSURE_UNITS_PSI_VALUE);
                cPropertyDesc.addOption(CalcProps.PRESSURE_UNITS_KGCM_VALUE);
                cPropertyDesc.addOption(CalcProps.PRESSURE_UNITS_BAR_VALUE);
                cPropertyDesc.setDefaultSelectValue(CalcProps.PRESSURE_UNITS_DEFAULT_VALUE);
                return cPropertyDesc;
            }
        }

        public static IntPropertyDesc AltitudeDesc
        {
            get
            {
                IntPropertyDesc iPropertyDesc = new IntPropertyDesc("Altitude", CalcProps.ALTITUDE_FEET_PROPNAME);
                iPropertyDesc.DefaultValue = 0;
                iPropertyDesc.MaxLength = 5;
                iPropertyDesc.MaxValue = 15000;
                iPropertyDesc.MinValue = 0;
                iPropertyDesc.Units = "ft";
                return iPropertyDesc;
            }
        }

        public override int getPreferredMax()
        {
            // The upper end is 40 psig rounded to nearest, e.g. in bar 2.76 + 0.5 truncates to 3.
            return (int)(convertPSIGToUnits(40) + .5f);
        }

        public override int getPreferredMin()
        {
            // The lower end is a full vacuum at sea level. The cast truncates toward zero, so
            // subtracting 0.5 first rounds to nearest, e.g. -29.92 inHg becomes -30.
            return (int)(convertPSIGToUnits(-14.696f) - .5f);
        }

        override protected void doPreloopReset()
        {
            units = CalcProps.getProperty(CalcProps.PRESSURE_UNITS_PROPNAME, CalcProps.PRESSURE_UNITS_DEFAULT_VALUE);
            // The altitude becomes a fraction of sea-level pressure below, e.g. at 5000 ft (1 -
            // 0.0344)^5.256 ≈ 0.832, so ambient is about 12.23 psia instead of 14.696.
            int feet = CalcProps.getIntProperty(CalcProps.ALTITUDE_FEET_PROPNAME, 0);
            // standard atmosphere
            altitudeCorrection = (float)Math.Pow(1 - 6.8755856e-6 * feet, 5.2558797);
        }

        /// <summary>Absolute pressure to gauge pressure in the chosen units.</summary>
        public float convertPSIAToUnits(float psia)
        {
            return convertPSIGToUnits(psia - 14.696f * altitudeCorrection);
        }

        public float convertPSIGToUnits(float psig)
        {
            // Bar and kg/cm² scale every value, and any other units string takes the psi path. On
            // that path only negative values become inHg (14.696 psi = 29.921 inHg), e.g. -5 psig
            // reads as -10.18.
            if (units.Equals(CalcProps.PRESSURE_UNITS_KGCM_VALUE))
                return psig * 0.070307f;
            if (units.Equals(CalcProps.PRESSURE_UNITS_BAR_VALUE))
                return psig * 0.0689476f;
            if (psig < 0)
                return psig * 29.921f / 14.696f;
            return psig;
        }

        public override bool hasPropertyEditPanels()
        {
            return true;
        }
    }
}
