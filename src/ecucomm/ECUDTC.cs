/*
 * Keeps two fixed tables that map numeric DTC codes to text, and returns the text for one code.
 * Both tables are filled once in the static constructor. getDTCDesc then tests the ECU ID against
 * a bit mask to pick a table, and it falls back to NOT_FOUND_DESC when the code is not in that
 * table.
 */
using System;

namespace drarono.ecucomm {
	/// <summary>
	/// DTC definition lookup storage
	/// </summary>
	public class ECUDTC {
		/// <summary>
		/// String to be used as DTC description if none found
		/// </summary>
		public const string NOT_FOUND_DESC = "DTC not found in lookup table";

		/// <summary>
		/// Keys are boxed int values. The int dtc passed to getDTCDesc matches them by value, but a
		/// key of another numeric type would not match.
		/// </summary>
		internal static System.Collections.Hashtable descs2g = null;
		internal static System.Collections.Hashtable descs1g = null;

		/// <summary>
		/// Runs once, before the class is first used. Hashtable.Add throws on a duplicate key, so
		/// each code may appear only once per table.
		/// </summary>
		static ECUDTC() {
			descs2g = new System.Collections.Hashtable();
			descs1g = new System.Collections.Hashtable();

			descs2g.Add(0x0100, "Volume air flow circuit malfunction");
			descs2g.Add(0x0105, "Barometric pressure circuit malfunction");
			descs2g.Add(0x0110, "Intake air temperature circuit malfunction");
			descs2g.Add(0x0115, "Engine coolant temperature circuit malfunction");
			descs2g.Add(0x0120, "Throttle position circuit malfunction");
			descs2g.Add(0x0125, "Excessive time to enter closed loop fuel control");
			descs2g.Add(0x0130, "02 sensor circuit malfunction (front)");
			descs2g.Add(0x0135, "02 sensor heater circuit malfunction (front)");
			descs2g.Add(0x0136, "02 sensor circuit malfunction (rear)");
			descs2g.Add(0x0141, "02 sensor heater circuit malfunction (rear)");
			descs2g.Add(0x0170, "Fuel trim malfunction");
			descs2g.Add(0x0201, "Injector circuit malfunction - Cylinder 1");
			descs2g.Add(0x0202, "Injector circuit malfunction - Cylinder 2");
			descs2g.Add(0x0203, "Injector circuit malfunction - Cylinder 3");
			descs2g.Add(0x0204, "Injector circuit malfunction - Cylinder 4");
			descs2g.Add(0x0300, "Random misfire detected");
			descs2g.Add(0x0301, "Cylinder 1 misfire detected");
			descs2g.Add(0x0302, "Cylinder 2 misfire detected");
			descs2g.Add(0x0303, "Cylinder 3 misfire detected");
			descs2g.Add(0x0304, "Cylinder 4 misfire detected");
			descs2g.Add(0x0325, "Knock sensor 1 circuit malfunction");
			descs2g.Add(0x0335, "Crankshaft position sensor circuit malfunction");
			descs2g.Add(0x0340, "Camshaft position sensor circuit malfunction");
			descs2g.Add(0x0400, "Exhaust gas recirculation flow malfunction");
			descs2g.Add(0x0420, "Catalyst efficiency below threshold");
			descs2g.Add(0x0440, "Evaporative emission control system malfunction");
			descs2g.Add(0x0443, "Evaporative system purge control valve circuit malfunction");
			descs2g.Add(0x0500, "Vehicle speed sensor malfunction");
			descs2g.Add(0x0505, "Idle control system malfunction");
			descs2g.Add(0x0700, "Transmission");
			descs2g.Add(0x1300, "Ignition timing adjustment circuit malfunction");
			descs2g.Add(0x1400, "Manifold Differential Pressure (MDP) sensor circuit malfunction");
			descs2g.Add(0x1500, "Generator FR terminal circuit malfunction");

			// This table uses a separate, smaller code space. The same text may sit under
			// different codes in the two tables.
			descs1g.Add(0x11, "02 sensor circuit malfunction (front)");
			descs1g.Add(0x12, "Volume air flow circuit malfunction");
			descs1g.Add(0x13, "Intake air temperature circuit malfunction");
			descs1g.Add(0x14, "Throttle position circuit malfunction");
			descs1g.Add(0x21, "Engine coolant temperature circuit malfunction");
			descs1g.Add(0x22, "Crankshaft position sensor circuit malfunction");
			descs1g.Add(0x23, "Camshaft position sensor circuit malfunction");
			descs1g.Add(0x24, "Vehicle speed sensor malfunction");
			descs1g.Add(0x25, "Barometric pressure circuit malfunction");
			descs1g.Add(0x31, "Knock sensor 1 circuit malfunction");
			descs1g.Add(0x41, "Injector circuit malfunction");
			descs1g.Add(0x42, "Fuel pump circuit malfunction");
			descs1g.Add(0x43, "EGR circuit malfunction");
			descs1g.Add(0x44, "Ignition circuit malfunction");
		}

		/// <summary>
		/// Looks up DTC description
		/// </summary>
		/// <param name="ecuID">ECU ID code for which this DTC was returned</param>
		/// <param name="dtc">24-bit DTC with 2a+2b, or 8-bit DTC with format 1 in MMSB</param>
		/// <returns>Description of DTC, or NOT_FOUND_DESC if not found in lookup table</returns>
		public static string getDTCDesc(int ecuID, int dtc) {
			// Set by exactly one of the two branches below, so it is always assigned before the
			// null check.
			string desc;

			// Any shared bit between ecuID and the mask selects the 2g table. An ecuID of 0, or
			// any ID with no mask bits, goes to the 1g table.
			if ((ecuID & ECUMap.ALL_2G_ECU_IDS) != 0)
				desc = (string) descs2g[dtc];
			else
				desc = (string) descs1g[dtc];

			// The Hashtable indexer returns null for a missing key instead of throwing, and
			// casting null to string keeps it null, so null here means the code was not found.
			if (desc == null)
				desc = NOT_FOUND_DESC;

			// Never null.
			return desc;
		}
	}
}
