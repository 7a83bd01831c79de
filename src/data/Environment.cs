/*
 * Holds the program's settings as named strings in a PersistedCaseProps file next to the assembly,
 * along with the single ECU object. Every getter and setter goes through get and set, which load
 * the file on first use. set writes with the invariant culture, and the file is saved on each put.
 * The numeric getters fall back to their defaults when a value will not parse. Booleans are stored
 * as True or False, so their getters compare against "True".
 */
using System;
using System.IO;
using drarono.ecucomm;

namespace drarono.data
{
	/// <summary>
	/// The program's settings, kept in dsmlink.prefs.txt beside the program (as CalcProps keeps
	/// calcroutines.prefs.txt), and the one ECU.
	/// </summary>
	public class Environment
	{
		/// <summary>The ECU ID of a 2G DSM, used where a file names no ECU.</summary>
		public const int ECUID_DSM_2G = ECUMap.ECU_95_V1_ID;

		/// <summary>
		/// Keys are grouped by area under dotted prefixes; Alias. is only a prefix and is completed
		/// by a location name.
		/// </summary>
		private const string PORT_PROPNAME = "ECU.port";
		private const string SELECTED_ECUID_PROPNAME = "ECU.selectedID";
		private const string SERIAL_NUM_PROPNAME = "ECU.lastSerialNum";
		private const string AUTO_CACHE_PROPNAME = "ECU.autoCache";
		private const string AUTOFRAME_PROPNAME = "Capture.autoframe";
		private const string AUTO_FILENAME_PROPNAME = "Capture.autoFilename";
		private const string COMMENT_PROPNAME = "Capture.comment";
		private const string CALCSET_PROPNAME = "Display.calcset";
		private const string CHECKBOXES_PROPNAME = "Display.checkBoxes";
		private const string GRAPH_UPDATE_PROPNAME = "Display.graphUpdate";
		private const string TEXT_UPDATE_PROPNAME = "Display.textUpdate";
		private const string GRAPH_XSCALE_PROPNAME = "Display.graphXScale";
		private const string LOAD_DIR_PROPNAME = "Dir.load";
		private const string SAVE_DIR_PROPNAME = "Dir.save";
		private const string DEBUG_PROPNAME = "Debug";
		private const string ALIAS_PROPNAME = "Alias.";

		private static PersistedCaseProps props = null;
		/// <summary>
		/// Created by getECU on its first call and shared from then on.
		/// </summary>
		private static ECU ecu = null;

		/// <summary>Reads the settings file.</summary>
		public static void loadProps()
		{
			// The file sits in the folder of the running assembly, not in the working directory.
			string dir = Path.GetDirectoryName(typeof(Environment).Assembly.Location);
			props = new PersistedCaseProps(Path.Combine(dir, "dsmlink.prefs.txt"));
		}

		private static string get(string name, string defaultValue)
		{
			if (props == null)
				loadProps();
			return props.getProperty(name, defaultValue);
		}

		private static int getInt(string name, int defaultValue)
		{
			try
			{
				// The default is passed through as a string, so a missing key parses to the
				// default itself.
				return Convert.ToInt32(get(name, Convert.ToString(defaultValue)));
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		private static void set(string name, object value)
		{
			if (props == null)
				loadProps();
			// The invariant culture keeps numbers such as the graph scale readable by
			// getGraphXScale's invariant parse, whatever the user's locale.
			props.put(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public static ECU getECU()
		{
			// Locking on the type makes the null check and the creation one step, so threads
			// calling at the same time get the same ECU.
			lock (typeof(Environment))
			{
				if (ecu == null)
					ecu = new ECU();
				return ecu;
			}
		}

		public static string get_PortID()
		{
			return get(PORT_PROPNAME, string.Empty);
		}

		public static void set_PortID(string port)
		{
			set(PORT_PROPNAME, port);
		}

		public static bool hasSelectedECUID()
		{
			// A null default tells a stored setting apart from getSelectedECUID's fallback.
			return get(SELECTED_ECUID_PROPNAME, null) != null;
		}

		public static int getSelectedECUID()
		{
			return getInt(SELECTED_ECUID_PROPNAME, ECUMap.ALL_2G_ECU_IDS);
		}

		public static void setSelectedECUID(int ids)
		{
			set(SELECTED_ECUID_PROPNAME, ids);
		}

		public static void setLastConnectedSerialNum(int serialNum)
		{
			set(SERIAL_NUM_PROPNAME, serialNum);
		}

		public static bool getAutoECUCache()
		{
			// The lowercase default never equals "True", so a missing setting reads as false.
			return get(AUTO_CACHE_PROPNAME, "false") == "True";
		}

		public static void setAutoECUCache(bool val)
		{
			set(AUTO_CACHE_PROPNAME, val);
		}

		public static bool getAutoframeOnCapture()
		{
			return get(AUTOFRAME_PROPNAME, "false") == "True";
		}

		public static void setAutoframeOnCapture(bool val)
		{
			set(AUTOFRAME_PROPNAME, val);
		}

		public static void setAutoFilenameOnCapture(bool val)
		{
			set(AUTO_FILENAME_PROPNAME, val);
		}

		public static string getDefaultComment()
		{
			return get(COMMENT_PROPNAME, string.Empty);
		}

		public static void setDefaultComment(string comment)
		{
			set(COMMENT_PROPNAME, comment);
		}

		public static string getDefaultCalcsetString()
		{
			return get(CALCSET_PROPNAME, "RPM,Speed,ThrotPos,Timing,Knock,CoolTmp");
		}

		public static void setDefaultCalcsetString(string names)
		{
			set(CALCSET_PROPNAME, names);
		}

		public static bool doCheckBoxes()
		{
			// Unlike the other flags, a missing setting here reads as true.
			return get(CHECKBOXES_PROPNAME, "True") == "True";
		}

		public static int getGraphUpdateInt()
		{
			// Clamped so that a stored 0 or a negative interval reads as 1.
			return Math.Max(1, getInt(GRAPH_UPDATE_PROPNAME, 1));
		}

		public static void setGraphUpdateInt(int interval)
		{
			set(GRAPH_UPDATE_PROPNAME, interval);
		}

		public static int getTextUpdateInt()
		{
			return Math.Max(1, getInt(TEXT_UPDATE_PROPNAME, 1));
		}

		public static void setTextUpdateInt(int interval)
		{
			set(TEXT_UPDATE_PROPNAME, interval);
		}

		/// <summary>The graph's time width, in microseconds as the datablocks' timestamps.</summary>
		public static float getGraphXScale()
		{
			try
			{
				// The default of 10000000 µs is a 10 s window.
				return Convert.ToSingle(get(GRAPH_XSCALE_PROPNAME, "10000000"), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return 10000000f;
			}
		}

		public static void setGraphXScale(float width)
		{
			set(GRAPH_XSCALE_PROPNAME, width);
		}

		/// <summary>The name last chosen for a location that takes aliases; null or empty if none.</summary>
		public static string getLastAliasName(string locName)
		{
			// E.g. the location RPM is stored under the key Alias.RPM.
			return get(ALIAS_PROPNAME + locName, null);
		}

		public static void setLastAliasName(string locName, string aliasName)
		{
			set(ALIAS_PROPNAME + locName, aliasName);
		}

		public static string getLastLoadDirectory()
		{
			// Without a stored directory, the user's Personal (Documents) folder is used.
			return get(LOAD_DIR_PROPNAME, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
		}

		public static string getLastSaveDirectory()
		{
			return get(SAVE_DIR_PROPNAME, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
		}

		public static int getDebug()
		{
			// Reads 0 when the key is absent or its value is not a number.
			return getInt(DEBUG_PROPNAME, 0);
		}
	}
}
