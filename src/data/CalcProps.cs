/*
 * Resolves named calculation settings from two layers: properties read from a datalog
 * (loadedProps) and user preferences kept in calcroutines.prefs.txt beside the calling assembly
 * (userProps). Lookups try the datalog layer first and then the preferences with the caller's
 * default. Names in personalOnlyProps are kept only in the preferences: they are never written to,
 * read from or copied into the datalog layer. loadUserProps must run before any lookup can fall
 * through to userProps. Loading and resetting the datalog layer lock on the CalcProps type.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace drarono.data
{ 
	public class CalcProps
	{
		/// <summary>
		/// Written twice after the last pair so the reader, which reads a key and a value together,
		/// stops at a complete pair.
		/// </summary>
		private const string PROPS_DONE_MARKER_TEXT = "DONEMARKER";
		protected const int LATEST_VERSION_IND = 1;
		
		/// <summary>
		/// Written at the head of each datalog property block, followed by LATEST_VERSION_IND.
		/// </summary>
		protected static int magicNum = 93914113;
		
		protected internal static ArrayList personalOnlyProps = new ArrayList();
		
		public const string AIRFLOW_MAX_PROPNAME = "Airflow.maxAirflow";
		public const int AIRFLOW_MAX_DEFAULT_VALUE = 50;
		public const string AIRFLOW_MASS_UNITS_PROPNAME = "Airflow.units";
        /// <summary>
        /// The const this refers to is declared further down, but consts are compile-time values,
        /// so the declaration order does not matter.
        /// </summary>
        public static readonly string AIRFLOW_MASS_UNITS_DEFAULT_VALUE = AIRFLOW_MASS_UNITS_POUND_VALUE;

        public const string AIRFLOW_MASS_UNITS_GRAM_VALUE = "Grams (gm)";
		public const string AIRFLOW_MASS_UNITS_POUND_VALUE = "Pounds (lb)";
		
		public const string TEMPERATURE_UNITS_PROPNAME = "Temperature.units";
        public static readonly string TEMPERATURE_UNITS_DEFAULT_VALUE = TEMPERATURE_UNITS_FARENHEIT_VALUE;

        public const string TEMPERATURE_UNITS_FARENHEIT_VALUE = "Farenheit (F)";
		public const string TEMPERATURE_UNITS_CELCIUS_VALUE = "Celcius (C)";
		
		public const string PRESSURE_UNITS_PROPNAME = "Pressure.units";
        public static readonly string PRESSURE_UNITS_DEFAULT_VALUE = PRESSURE_UNITS_PSI_VALUE;
		
		public const string PRESSURE_UNITS_PSI_VALUE = "psi";
		public const string PRESSURE_UNITS_KGCM_VALUE = "kg/cm2";
		public const string PRESSURE_UNITS_BAR_VALUE = "bar";
		
		public const string DISTANCE_UNITS_PROPNAME = "Distance.units";
        public static readonly string DISTANCE_UNITS_DEFAULT_VALUE = DISTANCE_UNITS_MILES_VALUE;
        public const string DISTANCE_UNITS_MILES_VALUE = "Miles";
		public const string DISTANCE_UNITS_KILOMETER_VALUE = "Kilometer";
		
		public const string TORQUE_MIN_PROPNAME = "Torque.min";
		public const int TORQUE_MIN_DEFAULT_VALUE = - 500;
		
		public const string TORQUE_MAX_PROPNAME = "Torque.max";
		public const int TORQUE_MAX_DEFAULT_VALUE = 1000;
		
		public const string DISPLACEMENT_PROPNAME = "Displacement.liter";
        public static readonly string DISPLACEMENT_DEFAULT_VALUE = DISPLACEMENT_20_VALUE;
        public const string DISPLACEMENT_20_VALUE = "2.0";
		public const string DISPLACEMENT_23_VALUE = "2.3";
		public const string DISPLACEMENT_24_VALUE = "2.4";
		public const float DISPLACEMENT_DEFAULT_FLOAT_VALUE = 2F;
		
		public const string ALTITUDE_FEET_PROPNAME = "Altitude.feet";
		
		public const string INJ_FLOWRATE_PROPNAME = "Injector.flowrate.ccmin";
		public const int INJ_FLOWRATE_DEFAULT_VALUE = 450;
		
		public const string INJ_SG_PROPNAME = "Fuel.sg";
		public const float INJ_SG_DEFAULT_VALUE = 0.76F;
		
		public const string INJ_DEADTIME_PROPNAME = "Injector.deadtime.usesc";
		public const int INJ_DEADTIME_DEFAULT_VALUE = 0;
		
		public const string TIRE_WIDTH_PROPNAME = "Tire.width.mm";
		public const int TIRE_WIDTH_DEFAULT_VALUE = 205;
		
		public const string TIRE_ASPECT_PROPNAME = "Tire.aspect";
		public const int TIRE_ASPECT_DEFAULT_VALUE = 55;
		
		public const string RIM_DIAMETER_PROPNAME = "Rim.diameter.inches";
		public const int RIM_DIAMETER_DEFAULT_VALUE = 16;
		
		public const string VEHICLE_MASS_PROPNAME = "Vehicle.mass.pounds";
		public const int VEHICLE_MASS_DEFAULT_VALUE = 3200;
		
		public const string DRIVETRAIN_LOSS_PROPNAME = "Drivetrain.loss";
		public const float DRIVETRAIN_LOSS_DEFAULT_VALUE = 0.15F;
		
		
		protected static PersistedCaseProps userProps;
		/// <summary>holds properties that are were stored in the datalog file</summary>
		protected static Properties loadedProps;

		public static string getProperty(string name)
		{
			return getProperty(name, null);
		}
		
		/// <summary>
		/// The static field initializer has already created personalOnlyProps by the time these
		/// names are added.
		/// </summary>
		static CalcProps()
		{
			personalOnlyProps.Add(AIRFLOW_MAX_PROPNAME);
			personalOnlyProps.Add(AIRFLOW_MASS_UNITS_PROPNAME);
			personalOnlyProps.Add(TEMPERATURE_UNITS_PROPNAME);
			personalOnlyProps.Add(PRESSURE_UNITS_PROPNAME);
			personalOnlyProps.Add(DISTANCE_UNITS_PROPNAME);
			personalOnlyProps.Add(TORQUE_MIN_PROPNAME);
			personalOnlyProps.Add(TORQUE_MAX_PROPNAME);
		}
		
		public static void  SetProperty(string name, string value1, bool retainLocally)
		{
			// A non-personal name with retainLocally set is stored in both layers. Without it, the
			// name goes only to the datalog layer, and nowhere if no datalog layer exists.
			if (personalOnlyProps.Contains(name) || retainLocally)
			{
				userProps.put(name, value1);
			}
			
			if (!personalOnlyProps.Contains(name) & loadedProps != null)
			
			{
				loadedProps.setProperty(name, value1);
			}
		}
		
		public static string getProperty(string name, string defaultValue)
		{
			string value1 = defaultValue;
			
			string tmpValue = null;
			if (loadedProps != null)
			
			{
				tmpValue = loadedProps.getProperty(name);
			}

			// A value in the datalog layer wins. Otherwise the user preferences supply the value
			// or defaultValue.
			if (tmpValue != null)

			{
				value1 = tmpValue;
			}
			else
			{
				tmpValue = userProps.getProperty(name, defaultValue);
				if (tmpValue != null)
					value1 = tmpValue;
			}

			return value1;
		}
		
		public static int getIntProperty(string name)
		{
			return getIntProperty(name, Int32.MaxValue);
		}
		
		/// <summary>
		/// getProperty is called without a default, so a missing name yields null and defaultValue
		/// is returned. Text that fails to convert, such as "abc", also yields defaultValue without
		/// error.
		/// </summary>
		public static int getIntProperty(string name, int defaultValue)
		{
			string value1 = getProperty(name);
			int value = defaultValue;
			if (value1 != null)
			{
				try
				{
					value = Convert.ToInt32(value1);
				}
				catch (System.Exception)
				{
				}
			}
				
			return value;
		}
		
		public static float getFloatProperty(string name)
		{
			return getFloatProperty(name, float.MaxValue);
		}
		
		public static float getFloatProperty(string name, float defaultValue)
		{
			string value1 = getProperty(name);
			float value = defaultValue;
			if (value1 != null)
			{
				try
				{
					value = Convert.ToSingle(value1);
				}
				catch (System.Exception)
				{
				}
			}
			return value;
		}
		
		public static bool getBooleanProperty(string name, bool defaultVal)
		{
			// Convert.ToBoolean accepts "true" or "false" in any case, and throws FormatException
			// for any other stored text.
			return Convert.ToBoolean(getProperty(name, (defaultVal)?"true":"false"));
		}
		
		public static void  loadUserProps()
		{
			string moduleLocation = Assembly.GetCallingAssembly().Location;
			string moduleFilename = Path.GetDirectoryName(moduleLocation);
		
			string path = Path.Combine(moduleFilename, "calcroutines.prefs.txt");
			userProps = new PersistedCaseProps(path);
		}
		
		public static void  writeDatalogProps(BinaryWriter os)
		{
			// save the magic number to the file
			os.Write(Dataset.ConvertEndianInt(CalcProps.magicNum));
			// save the version number
			os.Write(Dataset.ConvertEndianInt(CalcProps.LATEST_VERSION_IND));
			
			
			// Without a loaded datalog, the user preferences are written instead.
			Properties writeProps = ((Properties) loadedProps == null)?(Properties) userProps:(Properties) loadedProps;
			
			System.Collections.IEnumerator propNames = writeProps.Keys.GetEnumerator();
			while (propNames.MoveNext())
			{
				string propName = (propNames.Current).ToString();
				string propVal = writeProps.getProperty(propName);
				// Null values and personal-only names are skipped. Each kept entry is written as a
				// name string followed by a value string.
				if (propVal != null & !CalcProps.personalOnlyProps.Contains(propName))
				{
					Dataset.WriteUTF(propName, os);
					Dataset.WriteUTF(propVal, os);
				}
			}
			Dataset.WriteUTF(PROPS_DONE_MARKER_TEXT, os);
			Dataset.WriteUTF(PROPS_DONE_MARKER_TEXT, os);
		}
		

		public static void loadDatalogProps(BinaryReader reader)
		{
			lock (typeof(CalcProps))
			{
				// Both header integers go through Dataset.ConvertEndianInt, matching how
				// writeDatalogProps stored them.
				int is_magicNum = Dataset.ConvertEndianInt(reader.ReadInt32());
				int version = Dataset.ConvertEndianInt(reader.ReadInt32());
				
				// Empties the datalog layer before reading, so keys from a previous datalog do not
				// survive.
				clearLoadedProps();
				
				while (true)
				{
					string key = Dataset.readUTF(reader);
					string value1 = Dataset.readUTF(reader);
					
					// The marker is compared case-insensitively, and its paired value read is
					// discarded.
					if (key.ToUpper().Equals(PROPS_DONE_MARKER_TEXT.ToUpper()))
					{
						break;
					}

					// Personal-only keys found in a datalog are dropped, so the user's own
					// preferences still answer for them.
					if (!personalOnlyProps.Contains(key))
						loadedProps.Add(key, value1);
				}
			}
		}
		
		private static void  clearLoadedProps()
		{
			if (loadedProps != null)

				loadedProps.Clear();
			else
				loadedProps = new Properties();
		}
		
		/// <summary>Discards the loaded datalog properties and refills them from the stored user properties.</summary>
		public static void  resetLoadedData()
		{
			lock (typeof(CalcProps))
			{
				if ((userProps == null))
					return ;
                    
				clearLoadedProps();
				
				System.Collections.IEnumerator keyEnum = userProps.Keys.GetEnumerator();
                while (keyEnum.MoveNext())
				{
					string thisKey = (string) keyEnum.Current;
					string thisVal = (string) userProps[thisKey];
					// Empty values are not copied, so lookups for those names fall through to
					// userProps and its default.
					if (thisVal.Length > 0 && !CalcProps.personalOnlyProps.Contains(thisKey))
					{
						
						loadedProps.Add(thisKey, thisVal);
					}
				}
			}
		}
	}
}
