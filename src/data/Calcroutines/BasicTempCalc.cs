/*
 * Base for temperature routines. It offers a Fahrenheit or Celsius choice as an edit panel and
 * reads that choice into doFarenheit before each loop. Subclasses get helpers that convert from
 * either scale into the chosen one. The preferred bounds go through the same helpers, so
 * doPreloopReset must have run for those bounds to match the units.
 */
using System;

namespace drarono.data.Calcroutines
{
    public abstract class BasicTempCalc : CalcRoutine
    {
        /// <summary>
        /// Stays true until doPreloopReset runs; after that only the exact option text "Farenheit
        /// (F)" keeps it true.
        /// </summary>
        protected internal bool doFarenheit = true;

        public override System.String getUnits()
        {
            return (doFarenheit) ? "F" : "C";
        }

        override public System.Collections.ArrayList getPropertyEditPanels()
        {
            System.Collections.ArrayList ani = new System.Collections.ArrayList();
            ani.Add(TemperatureUnitsDesc);

            System.Collections.ArrayList v = new System.Collections.ArrayList();
            v.Add(new SimplePropertyEditPanel(ani));
            return v;
        }

        public static ComboPropertyDesc TemperatureUnitsDesc
        {
            get
            {
                ComboPropertyDesc cPropertyDesc = new ComboPropertyDesc("Temp units", "Temperature.units");
                cPropertyDesc.addOption("Farenheit (F)");
                cPropertyDesc.addOption("Celcius (C)");
                cPropertyDesc.setDefaultSelectValue("Farenheit (F)");
                return cPropertyDesc;
            }

        }

        /// <summary>
        /// 420 F becomes about 215.6 C in Celsius mode; the maximum is rounded up with .5 and the
        /// minimum is rounded down the same way.
        /// </summary>
        public override int getPreferredMax()
        {
            return ((int)(convertToUnitsFromF(420) + .5f));
        }

        public override int getPreferredMin()
        {
            return ((int)(convertToUnitsFromF(-40) - .5f));
        }

        override protected void doPreloopReset()
        {
            System.String units = CalcProps.getProperty("Temperature.units", CalcProps.TEMPERATURE_UNITS_DEFAULT_VALUE);
            doFarenheit = units.Equals("Farenheit (F)");
        }

        protected internal virtual float convertToUnitsFromF(float value)
        {
            if (doFarenheit)
                return value;
            else
                return (value - 32) * 5 / 9;
        }

        protected internal virtual float convertToUnitsFromC(float value)
        {
            if (!doFarenheit)
                return value;
            else
                return (value * 1.8f + 32);
        }

        public override bool hasPropertyEditPanels()
        {
            return true;
        }
    }
}
