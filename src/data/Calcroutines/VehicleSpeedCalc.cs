/*
 * Smooths the LatestSpeed column into a speed in miles or kilometres per hour. doPreloopReset must
 * run before sampling: it clears the three-deep running average and reads Distance.units, which
 * sets both the unit label and the conversion. next and nextLookAhead both compute miles through
 * the same average and then convert the result. TorqueCalc calls nextMiles directly to get miles
 * whatever the setting.
 */
using System;
using System.Collections;
using drarono.ecucomm;



namespace drarono.data.Calcroutines
{
	public class VehicleSpeedCalc:CalcRoutine
	{
		internal static readonly System.String[] reqLocs = new System.String[]{"LatestSpeed"};
		internal drarono.data.Calcroutines.RunningAverage avg;
		internal int ind;
		internal bool doMiles;
		
		public VehicleSpeedCalc()
		{
			InitBlock();
		}
		private void  InitBlock()
		{
			// With depth 3 and no initial value, the first three calls return 0, and averaged
			// values start on the fourth call.
			avg = new RunningAverage(3);
		}
		
		public override System.String getUnits()
		{
			return doMiles?"mph":"kph";
		}
		
		public override System.Collections.ArrayList getPropertyEditPanels()
		{
			System.Collections.ArrayList vals = new System.Collections.ArrayList();
			System.Collections.ArrayList toRet = new System.Collections.ArrayList();
			
			vals.Add(DistanceUnitsDesc);
			
			toRet.Add(new SimplePropertyEditPanel(vals));
			return toRet;
		}
		
		public static ComboPropertyDesc DistanceUnitsDesc
		{
			get
			{
				ComboPropertyDesc temp_ComboPropertyDesc;
				temp_ComboPropertyDesc = new ComboPropertyDesc("Distance units", "Distance.units");
				temp_ComboPropertyDesc.addOption("Miles");
				temp_ComboPropertyDesc.addOption("Kilometer");
				temp_ComboPropertyDesc.setDefaultSelectValue(CalcProps.DISTANCE_UNITS_DEFAULT_VALUE);
				return temp_ComboPropertyDesc;
			}
		}
		
		
		public override int getPreferredMax()
		{
			// The preferred maximum is 200 mph, or 321.8 km/h rounded to 322 when kilometres are
			// selected.
			return (int) (convertMilesToUnits(200) + 0.5f);
		}
		
		public override int getPreferredMin()
		{
			return 0;
		}
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			ind = toc.indexOf("LatestSpeed");
			if (ind == - 1)
			{
				System.Console.WriteLine("LatestSpeed not present!");
				ind = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
			avg.reset();
			System.String units = CalcProps.getProperty("Distance.units", CalcProps.DISTANCE_UNITS_DEFAULT_VALUE);
			// Any setting other than exactly "Miles" selects kilometres.
			doMiles = "Miles".Equals(units);
		}
		
		public override float next(float[] vals)
		{
			return convertMilesToUnits(nextMiles(vals));
		}

        #region Min Max filters

		/// <summary>
		/// Doubles the raw count and applies 0.62125 miles per km, so raw 50 feeds 62.125 into the
		/// average. The average is shared, so mixing these calls with nextMilesLookAhead changes
		/// what both of them return.
		/// </summary>
		public virtual float nextMiles(float[] vals)
		{
			// LatestSpeed*2*.62125      ==> the .62125 is due to MILES_PER_KM
			return avg.next(vals[ind] * 2 * 0.62125f);
		}

		//Look ahead method - used in a min-max filter
		public override float nextLookAhead(int index)
		{
			return convertMilesToUnits(nextMilesLookAhead(index));
		}


		public virtual float nextMilesLookAhead(int index)
		{
			// Reads the row two past index, or the last row near the end of the data.
			if (index + 2 >= allVals.Length)
			{
				return avg.next(allVals[allVals.Length - 1][ind] * 2 * 0.62125f);
			}
			else
			{
				return avg.next(allVals[index + 2][ind] * 2 * 0.62125f);
			}
		}

        #endregion
		
		private float convertMilesToUnits(float value)
		{
			if (doMiles)
				return value;
			
			// Uses 1.609 km per mile, so 60 mph becomes 96.54 km/h.
			value *= 1.609f;

			return value;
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
