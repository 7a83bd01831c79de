/*
 * Checks calc routines by feeding raw values straight into next and comparing the results with
 * hand-worked numbers. Calc gives each routine a TOC of the named locations and resets it before
 * its single next call, so every call is a fresh pass. SetUnits sets a unit or altitude property
 * first, and tests that change one set it again before later asserts rely on it.
 */
using drarono.data;
using drarono.data.Calcroutines;
using Xunit;

namespace DSMLink.Tests
{
	public class CalcTests
	{
		static float Calc(CalcRoutine calc, string[] locs, params float[] raw)
		{
			// Slot 0 stays 0 and the raw values start at slot 1, in the column layout that
			// TorqueStartsEachPassAfresh fills with a time in slot 0.
			float[] vals = new float[raw.Length + 1];
			raw.CopyTo(vals, 1);
			calc.setInfo(new TOC(1, locs), null);
			calc.reset();
			return calc.next(vals);
		}

		static void SetUnits(string prop, string value)
		{
			Setup.Settings();
			CalcProps.SetProperty(prop, value, true);
		}

		[Fact]
		public void RpmIsTheInverseOfTheRevPeriod()
		{
			// 3750000 / 1875 = 2000 rpm. A period as long as 40000 counts reads as 0, not as 93.75
			// rpm.
			Assert.Equal(2000f, Calc(new RPMCalc(), new[] { "RawMPR" }, 1875));
			Assert.Equal(0f, Calc(new RPMCalc(), new[] { "RawMPR" }, 40000));
		}

		[Fact]
		public void TemperatureFollowsTheUnitsProperty()
		{
			SetUnits(CalcProps.TEMPERATURE_UNITS_PROPNAME, CalcProps.TEMPERATURE_UNITS_CELCIUS_VALUE);
			CoolantTempCalc calc = new CoolantTempCalc();
			// Raw 128 is 21 C, and in Fahrenheit 21 * 1.8 + 32 = 69.8.
			Assert.Equal(21f, Calc(calc, new[] { "RawCoolantTemp" }, 128), 2);
			Assert.Equal("C", calc.getUnits());
			SetUnits(CalcProps.TEMPERATURE_UNITS_PROPNAME, CalcProps.TEMPERATURE_UNITS_FARENHEIT_VALUE);
			Assert.Equal(69.8f, Calc(calc, new[] { "RawCoolantTemp" }, 128), 2);
		}

		[Fact]
		public void PressureShowsVacuumInHgBoostInUnitsAndFollowsAltitude()
		{
			string[] locs = { "GM333kPaSensor" };
			SetUnits(CalcProps.ALTITUDE_FEET_PROPNAME, "0");
			SetUnits(CalcProps.PRESSURE_UNITS_PROPNAME, CalcProps.PRESSURE_UNITS_PSI_VALUE);
			// 51 counts a volt, 9.666 psia a volt
			Assert.Equal((4.928f - 14.696f) * 29.921f / 14.696f, Calc(new GM33BarCalc(), locs, 26), 1);
			// Raw 153 is 3 V, or 29.0 psia, which is 14.3 psi of boost; in bar, 14.3 * 0.0689476 =
			// 0.986.
			Assert.Equal(29.0f - 14.696f, Calc(new GM33BarCalc(), locs, 153), 1);
			SetUnits(CalcProps.PRESSURE_UNITS_PROPNAME, CalcProps.PRESSURE_UNITS_BAR_VALUE);
			Assert.Equal(0.986f, Calc(new GM33BarCalc(), locs, 153), 2);
			GM33BarCalc calc = new GM33BarCalc();
			SetUnits(CalcProps.ALTITUDE_FEET_PROPNAME, "5000");
			// ambient is 12.23 psia at 5000 ft
			Assert.Equal((29.0f - 12.23f) * 0.0689476f, Calc(calc, locs, 153), 2);
			Assert.Equal("bar", calc.getUnits());
			SetUnits(CalcProps.ALTITUDE_FEET_PROPNAME, "0");
			SetUnits(CalcProps.PRESSURE_UNITS_PROPNAME, CalcProps.PRESSURE_UNITS_PSI_VALUE);
			// the Greddy 52mm gauge reads gauge pressure
			Assert.Equal(20.06f, Calc(new Greddy52mmBoostCalc(), new[] { "GreddyBoost52" }, 120), 2);
		}

		[Fact]
		public void CompandedKnockHoldsItsLastKnockWithinAPassOnly()
		{
			CompandedKnockLCalc calc = new CompandedKnockLCalc("RawKnock1");
			Assert.Equal(5f, Calc(calc, new[] { "RawKnock1" }, 20));
			// There is no reset before this call, so a raw 0 in the same pass still gives the held
			// 5.
			Assert.Equal(5f, calc.next(new float[] { 0, 0 }));
			// Calc resets first, so the held knock is gone and raw 0 gives 0.
			Assert.Equal(0f, Calc(calc, new[] { "RawKnock1" }, 0));
		}

		[Fact]
		public void AirflowIsAirPerRevTimesRevsInGramsOrPounds()
		{
			string[] locs = { "TBCrctdAirVolPerRev", "RawMPR" };
			// 512 / 256 = 2 per rev. Period 1250 is 3000 rpm, or 50 rev/s, so 2 * 50 = 100 g/s,
			// and in pounds 100 * 60 / 453.6 = 13.23 lb/min.
			Assert.Equal(2f, Calc(new AirflowPerRevCalc(), locs, 512, 1250));
			SetUnits(CalcProps.AIRFLOW_MASS_UNITS_PROPNAME, CalcProps.AIRFLOW_MASS_UNITS_GRAM_VALUE);
			Assert.Equal(100f, Calc(new AirflowCalc(), locs, 512, 1250), 2);
			SetUnits(CalcProps.AIRFLOW_MASS_UNITS_PROPNAME, CalcProps.AIRFLOW_MASS_UNITS_POUND_VALUE);
			Assert.Equal(13.23f, Calc(new AirflowCalc(), locs, 512, 1250), 2);
		}

		[Fact]
		public void WidebandIsLinearInTheSensorVolts()
		{
			Assert.Equal(12.0625f, Calc(new AEMWidebandCalc(), new[] { "AEM-WBO2" }, 102), 3);
			Assert.Equal(13.24f, Calc(new AEMWidebandGaugeRev1Calc(), new[] { "AEM-WBO2-gauge-r1" }, 102), 2);
		}

		[Fact]
		public void TorqueStartsEachPassAfresh()
		{
			TorqueCalc calc = new TorqueCalc();
			calc.setInfo(new TOC(1, new[] { "RawMPR", "LatestSpeed" }), null);
			float Pass()
			{
				calc.reset();
				float torque = 0;
				// a pull in fifth: the rev period falls as the speed climbs, a block every 50 ms
				for (int i = 0; i < 8; i++)
					torque = calc.next(new float[] { i * 50000, 1875 - i * 10, 40 + i });
				return torque;
			}
			float first = Pass();
			Assert.NotEqual(0f, first);
			// A second pass that matches the first shows that reset drops all the state carried
			// between blocks.
			Assert.Equal(first, Pass());
		}
	}
}
