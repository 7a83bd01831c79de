using System;
using System.Collections;
using drarono.data;
using Formatter=drarono.data.Formatter;

namespace drarono.ecucomm
{
	/// <summary>
	/// Provide the addresses of values we care about in ECU memory,
	/// mapping a friendly name for each, among other things.
	/// </summary>
	/// <remarks>
	/// NOTES ON NULLS:
	/// There will be locations that do not exist in a particular ECU.
	/// There are two "official" ways to handle this case, which only matter
	/// if you want to try to read from such memory since that generates an
	/// ECUProtocolException from the ECU:
	/// 1) don't have a ECULocation object for it, ECUMap.getLoc will return null.
	/// 2) set width to 0, you can't read/write to such a location.
	/// </remarks>
	public class ECUMap
	{
		/* these are not an enum because we need bitmaps for some combinations already */
		/// <summary>This identifies the null state of an ECUID</summary>
		public const int             NULL_ECU_ID = 0x00;
		public const int			ECU_95_V1_ID = 0x01;
		public const int			ECU_95_V2_ID = 0x02;
		public const int			ECU_93_V1_ID = 0x10;
		/// <summary>
		/// The ids are single bits, so masks can cover several ECUs: ALL_ECU_IDS is 0x01|0x02|0x10
		/// = 0x13 and ALL_2G_ECU_IDS is 0x03.
		/// </summary>
		public static readonly int	ALL_ECU_IDS = ECU_95_V1_ID|ECU_95_V2_ID|ECU_93_V1_ID;
		public static readonly int	ALL_2G_ECU_IDS = ECU_95_V1_ID|ECU_95_V2_ID;
		public static readonly int	ALL_1G_ECU_IDS = ECU_93_V1_ID;
		/// <summary>
		/// Every mask loop walks this array in this order, so the first matching id is always an
		/// earlier entry here. For ALL_ECU_IDS that is ECU_95_V1_ID.
		/// </summary>
		public static readonly int[]ECU_IDS = {ECU_95_V1_ID, ECU_95_V2_ID, ECU_93_V1_ID};
		
		public const int		OPT_LOC_START_ECU_95 = 0xE0;
		public const int		OPT_LOC_START_ECU_93 = 0x96;

		// See getECUDisplayName if you add new ones
		/// <summary>88 HEX ECU Name</summary>
		public const string		ECU_95_V1_NAME = "2G DSM V1";
		/// <summary>89/91 HEX ECU Name</summary>
		public const string		ECU_95_V2_NAME = "2G DSM V2";
		/// <summary>87/70 HEX ECU Name</summary>
		public const string		ECU_93_V1_NAME = "1G DSM V1";

		// ECU locations names (things overlapped or aliased should not use the xxx_OLD_NAME scheme or pre- suffix, ie LOC_SDFactor is really LOC_SpeedoReference) ,use plain names
		public const string		GRP_FiveVoltInput		= "5vIn";			// group for making container from it, or asking for specific from it

		public const string		LOC_AlteredHwBits1	= "AlteredHwBits1";
		public const string		LOC_AdjToolIgnDelay	= "AdjToolIgnDelay";
		public const string		LOC_ToolIgnDelay	= "ToolIgnDelay";
		public const string		LOC_IdleSetting		= "IdleSetting";
		public const string		LOC_InjMask			= "InjMask";
		public const string		LOC_InjOnTime		= "InjOnTime";
		public const string		LOC_EngineState		= "EngineState";
		public const string		LOC_FromAlteredHwBits1	= "FromAlteredHwBits1";
		public const string		LOC_KnockRetard			= "KnockRetard";
		public const string		LOC_KnockThreshold		= "KnockThreshold";
		public const string		LOC_LTFuelTrim1			= "LTFuelTrim1";
		public const string		LOC_LTFuelTrim2			= "LTFuelTrim2";
		public const string		LOC_LTFuelTrim3			= "LTFuelTrim3";
		public const string		LOC_LatestSpeed			= "LatestSpeed";
		public const string		LOC_LearnedIdleOffset	= "LearnedIdleOffset";
		public const string		LOC_LearnedIdleOffsetAC	= "LearnedIdleOffsetAC";
		public const string		LOC_LongTermOctane		= "LongTermOctane";
		public const string		LOC_MILCtl				= "MILCtl";
		public const string		LOC_OpenLoopEnrichment	= "OpenLoopEnrichment";
		public const string		LOC_RawBaroPress		= "RawBaroPress";
		public const string		LOC_RawBaroPressInput	= "RawBaroPressInput";
		public const string		LOC_RawBatVolts			= "RawBatVolts";
		public const string		LOC_RawCoolantTemp		= "RawCoolantTemp";
		public const string		LOC_RawFrO2Volts		= "RawFrO2Volts";
		public const string		LOC_RawIntakeTemp   	= "RawIntakeTemp";
		public const string		LOC_RawIntakeTempInput	= "RawIntakeTempInput";
		public const string		LOC_RawMDPSensor		= "RawMDPSensor";
		public const string		LOC_MDPSensorOLD		= "MDPSensor";
		public const string		LOC_AVCRSensor			= "AVCRSensor";
		public const string		LOC_GM3BarSensor		= "GM3BarSensor";
		public const string		LOC_AEM35BarSensor		= "AEM35BarSensor";
		public const string		LOC_AEM5BarSensor		= "AEM5BarSensor";
		public const string		LOC_ApexELBoostSensor	= "ApexELBoostSensor";
		public const string		LOC_ApexELEGTSensor		= "ApexELEGTSensor";
		public const string		LOC_Greddy52mmBoost		= "GreddyBoost52";
		public const string		LOC_Greddy60mmBoost		= "GreddyBoost60";
		public const string		LOC_GreddyBoostSensorOLD= "GreddyBoostSensor";
		public const string		LOC_FourBarSensor		= "FourBarSensor";
		public const string		LOC_OldFourBarSensor	= "OldFourBarSensor";
		public const string		LOC_GSensor				= "GSensor";
		public const string		LOC_OffsetCoolantTemp	= "OffsetCoolantTemp";
		public const string		LOC_RawKnock1			= "RawKnock1";
		public const string		LOC_RawKnock2			= "RawKnock2";
		public const string		LOC_RawKnock3			= "RawKnock3";
		public const string		LOC_RawKnock4			= "RawKnock4";
		public const string		LOC_RawKnock12			= "RawKnock12";
		public const string		LOC_RawKnock34			= "RawKnock34";
		public const string		LOC_RawMPR				= "RawMPR";
		public const string		LOC_RawRrO2Volts		= "RawRrO2Volts";
		public const string		LOC_RawThrotPos			= "RawThrotPos";
		public const string		LOC_RuntimeMask			= "RuntimeMask";
		public const string		LOC_STFuelTrim			= "STFuelTrim";
		public const string		LOC_SavedHwBits1		= "SavedHwBits1";
		public const string		LOC_LikeSavedHwBits1	= "LikeSavedHwBits1";
		public const string		LOC_SelectedLTFTVal		= "SelectedLTFTVal";
		public const string		LOC_TBCrctdAirVolPerRev	= "TBCrctdAirVolPerRev";
		public const string		LOC_SolenoidCtl			= "SolenoidCtl";
		public const string		LOC_ManualOLFT			= "ManualOLFT";
		public const string		LOC_AvgAirVolPerSec		= "AvgAirVolPerSec";
		public const string		LOC_TechEdgeWBO2Sensor	= "TechEdge-WBO2";
		public const string		LOC_TechEdgeLinWBO2Sensor	= "TechEdgeLin-WBO2";
		public const string		LOC_AEMWBO2Sensor	= "AEM-WBO2";
		public const string		LOC_DynoJetWBO2Sensor	= "DynoJet-WBO2";
		public const string		LOC_PLXWBO2Sensor		= "PLX-WBO2";
		public const string		LOC_FJOWBO2Sensor		= "FJO-WBO2";
		public const string		LOC_ZT2WBO2Sensor		= "ZT2-WBO2";
		public const string		LOC_WidebandO2SensorOLD	= "WidebandO2Sensor"; // TE was wrong
		public const string		LOC_AEMWidebandO2SensorOLD	= "AEMWidebandO2Sensor";
		public const string		LOC_PLXWidebandO2SensorOLD	= "PLXWidebandO2Sensor";
		public const string		LOC_FJOWidebandO2SensorOLD	= "FJOWidebandO2Sensor";
		public const string		LOC_MPX5700ASensor		= "MPX5700ASensor";
		public static string		LOC_AEMWBO2GaugeSensor		= "AEM-WBO2-gauge";
		public static string		LOC_AEMWBO2GaugeR1Sensor	= "AEM-WBO2-gauge-r1";
		public static string		LOC_GM333kPaSensor	= "GM333kPaSensor";
		public const string		LOC_SDFactor			= "SDFactor";
		public const string		LOC_AvgAirVolPerRev = "AvgAirVolPerRev";
		public const string		LOC_AvgAirVolPerRevX = "AvgAirVolPerRevX";
		public const string		LOC_AvgAirVolPerRevY = "AvgAirVolPerRevY";
		public const string		LOC_AvgAirVolPerRevZ = "AvgAirVolPerRevZ";
		public static string		LOC_MiscHwBits = "MiscHwBits";
		public const string		LOC_RawEGRTemp = "RawEGRTemp";
		public static string		LOC_OBDReadiness = "OBDReadiness";

		// remember that names stored as keys must be formatted with the "#-" prefix that getHashName returns
		private static bool			initialized = false;
		internal static Hashtable		oldNameMap;
		internal static Hashtable		locsByName;// hashed by hashname
		internal static Hashtable		locsByAddress;// hashed by an ecuid/addr combination
		/// <summary>
		/// This is indexed directly by ecuid, so ids must stay below 256. It is null for an id with
		/// no locations.
		/// </summary>
		internal static ArrayList[]		locHashNamesByECUID;// indexed by ecuid

		static ECUMap()
		{
			init(); // must make sure our data structures are setup before using any of them - yes better to init() at class load
		}

		public ECUMap()
		{
			if(initialized) return; // the static tables are already set up
			oldNameMap = new Hashtable();
			locsByName = new Hashtable();
			locsByAddress = new Hashtable();
			locHashNamesByECUID = new ArrayList[256];
			for(int i = 0; i < locHashNamesByECUID.Length; i++) locHashNamesByECUID[i] = null;
		}

		public static int getOptLocStart(int ecuid)
		{
			switch (ecuid)
			{
				case ECUMap.ECU_95_V1_ID:
				case ECUMap.ECU_95_V2_ID:
					return ECUMap.OPT_LOC_START_ECU_95;
				case ECUMap.ECU_93_V1_ID:
					return ECUMap.OPT_LOC_START_ECU_93;
				default:
					// NULL_ECU_ID and combined masks are not single ECUs and throw here.
					throw new System.SystemException("getOptLocStart-invalid ecuid");
			}
		}

		/// <summary>Return a string name for the ECU based on the ecuid.</summary>
		public static string getECUDisplayName(int ecuid)
		{
			switch (ecuid)
			{
				case ECUMap.ECU_95_V1_ID:
					return ECU_95_V1_NAME;
				case ECUMap.ECU_95_V2_ID:
					return ECU_95_V2_NAME;
				case ECUMap.ECU_93_V1_ID:
					return ECU_93_V1_NAME;
				default:
					throw new System.SystemException("getECUDisplayName-invalid ecuid");
			}
		}

		/// <summary>
		/// Find the location with the given name.
		/// Can also be called with a Hex string of the address to return one if we
		/// didn't know about it. Will not return null since data is a runtime thing
		/// and there is no way to know what locations are valid when the program loads
		/// or is updated. The ECU will return an error should you try to read a non-existent
		/// address.
		/// </summary>
		public static ECULocation getLocByName(int ecuid, string name)
		{
			if(!initialized)init();
			return _getLocByName(ecuid, name);
		}
		
		private static ECULocation _getLocByName(int ecuid, string name)
		{
			// Old names are mapped to current ones before the lookup, so saved old names still
			// find their location.
			name = resolveOld(name);
			ECULocation rv = (ECULocation)locsByName[ECULocation.getHashName(ecuid, name)];
			if(rv != null)
				return rv; // we know it

			// A name with no entry is read as a hex address. The width is 2 only when the top five
			// bits of a 16-bit address are all set, i.e. 0xF800 to 0xFFFF. For example, 0xF812
			// gives width 2, while 0xF5B3 & 0xF800 = 0xF000 gives width 1.
			int addr = Formatter.fromHex(name);
			int width = 1;
			if((addr & 0xF800) == 0xF800) width = 2;

			return new ECULocation(ecuid, name, addr, width);
		}

		public static bool validNames(int ecuid, string [] names)
		{
			for(int i = 0; i < names.Length; i++)
			{
				// Only names in the table count, so a hex address string is not valid here even
				// though getLocByName accepts it.
				if(locsByName[ECULocation.getHashName(ecuid, resolveOld(names[i]))] == null)
					return false;
			}
			return true;
		}

		
		/// <summary>
		/// Find the location with the given name. Can also be called with a Hex string of the address
		/// to return one if we didn't know about it. Will not return null since data is a runtime thing
		/// and there is no way to know what locations are valid when the program loads or is updated.
		/// The ECU will return an error should you try to read a non-existent address.
		///</summary>
		public static ECULocation getLocByAddr(int ecuid, int addr)
		{
			if(!initialized)init();
			ECULocation rv = (ECULocation)locsByAddress[ECULocation.getHashAddr(ecuid, addr)];
			if(rv != null)
				return rv; // we know it
			
			int width = 1;
			if((addr & 0xF800) == 0xF800) width = 2;
			// Unknown addresses are named as "0x" plus four hex digits, with the same width rule
			// as _getLocByName.
			return new ECULocation(ecuid, "0x"+drarono.data.Formatter.toHex4(addr), addr, width);
		}


		/// <summary> A list of the locations along with some basic info about them. This could
		/// be used to build a generic "speed test" that just checks all wellknown values are
		/// correct.</summary>
		public static ArrayList getECULocations(int ecuid)
		{
			if(!initialized)init();
			// This returns null for an id that has no locations.
			return locHashNamesByECUID[ecuid];
		}

		private static void init()
		{
			// The lock and the second check make the table build run once, even when several
			// threads reach a getter before initialized is set.
			lock(typeof(ECUMap)){
			if(!initialized)
			{
				oldNameMap = new Hashtable();
				locsByName = new Hashtable();
				locsByAddress = new Hashtable();
				locHashNamesByECUID = new ArrayList[256];
				for(int i = 0; i < locHashNamesByECUID.Length; i++) locHashNamesByECUID[i] = null;

				// Locations must be added first: addToAliasGroup looks them up to get a width, and
				// it also creates GRP_FiveVoltInput, which addAlias below needs. Otherwise
				// addAlias only logs that the group is missing.
				add2GLocations();
				add1GLocations();

				/* five volt inputs are in the same place so we can have "global defines" for them */
				addAlias(ALL_ECU_IDS, LOC_AVCRSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_GM3BarSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_AEM35BarSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_AEM5BarSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_ApexELBoostSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_ApexELEGTSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_Greddy60mmBoost, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_Greddy52mmBoost, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_TechEdgeWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_TechEdgeLinWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_AEMWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_DynoJetWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_FJOWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_PLXWBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_ZT2WBO2Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_GSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_FourBarSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_MPX5700ASensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_AEMWBO2GaugeSensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_AEMWBO2GaugeR1Sensor, GRP_FiveVoltInput);
				addAlias(ALL_ECU_IDS, LOC_GM333kPaSensor, GRP_FiveVoltInput);


				/* old name mapping. we convert from A to "GroundTruth" following */
				oldNameMap.Add(LOC_GreddyBoostSensorOLD		, LOC_Greddy60mmBoost		); // 60mm was preferred this way in 2.3.0+
				oldNameMap.Add(LOC_WidebandO2SensorOLD		, LOC_TechEdgeWBO2Sensor	); // TE is original design
				oldNameMap.Add(LOC_AEMWidebandO2SensorOLD	, LOC_AEMWBO2Sensor			);
				oldNameMap.Add(LOC_FJOWidebandO2SensorOLD	, LOC_FJOWBO2Sensor			);
				oldNameMap.Add(LOC_PLXWidebandO2SensorOLD	, LOC_PLXWBO2Sensor			);
				oldNameMap.Add(LOC_MDPSensorOLD				, LOC_RawMDPSensor			);

				// cant do anything else until all of the locations are added!
				for(int i = 0; i < locHashNamesByECUID.Length; i++)
				{
					ArrayList hashNames = locHashNamesByECUID[i];
					if(hashNames == null)
						continue;
					hashNames.Sort();
					locHashNamesByECUID[i] = new ArrayList();
					int size = hashNames.Count;
					ArrayList locs = locHashNamesByECUID[i];
					for(int j = 0; j < size; j++)
					{
						locs.Add(locsByName[hashNames[j]]);
					}
					hashNames.Clear();
				}

				// This is set last and inside the lock, so a caller that sees true gets fully
				// built tables.
				initialized = true;	// set this since we use the get loc functions even here (aka themselves)
			}

			}//lock(type)
		}
		
		
		private static void add2GLocations()
		{
			/* these use translator information */
			add2GLocation(ECUMap.LOC_AdjToolIgnDelay			, 0x0C	, 1);
			add2GLocation(ECUMap.LOC_AvgAirVolPerRev			, 0x16	, 2);
			add2GLocation(ECUMap.LOC_IdleSetting				, 0x50	, 1);
			add2GLocation(ECUMap.LOC_InjOnTime					, 0x57	, 2);
			add2GLocation(ECUMap.LOC_EngineState				, 0x36	, 1);
			add2GLocation(ECUMap.LOC_InjMask					, 0x56	, 1);
			add2GLocation(ECUMap.LOC_KnockRetard				, 0x5D	, 1);
			add2GLocation(ECUMap.LOC_KnockThreshold				, 0x5E	, 1);
			add2GLocation(ECUMap.LOC_LTFuelTrim1				, 0x60	, 1);
			add2GLocation(ECUMap.LOC_LTFuelTrim2				, 0x61	, 1);
			add2GLocation(ECUMap.LOC_LTFuelTrim3				, 0x62	, 1);
			add2GLocation(ECUMap.LOC_LatestSpeed				, 0x63	, 1);
			add2GLocation(ECUMap.LOC_LearnedIdleOffset			, 0x64	, 1);
			add2GLocation(ECUMap.LOC_LearnedIdleOffsetAC		, 0x65	, 1);
			add2GLocation(ECUMap.LOC_LongTermOctane				, 0x66	, 1);
			add2GLocation(ECUMap.LOC_MILCtl						, 0x6F	, 1);
			add2GLocation(ECUMap.LOC_OpenLoopEnrichment			, 0x84	, 1);
			add2GLocation(ECUMap.LOC_RawBaroPress				, 0x8F	, 1);
			add2GLocation(ECUMap.LOC_RawBatVolts				, 0x90	, 1);
			add2GLocation(ECUMap.LOC_RawCoolantTemp				, 0x91	, 1);
			add2GLocation(ECUMap.LOC_RawFrO2Volts   			, 0x92	, 1);
			add2GLocation(ECUMap.LOC_RawIntakeTemp				, 0x95	, 1);
			add2GLocation(ECUMap.LOC_RawMDPSensor				, 0x97	, 1);
			add2GLocation(ECUMap.LOC_RawMPR						, 0x98	, 2);
			add2GLocation(ECUMap.LOC_RawRrO2Volts   			, 0x99	, 1);
			add2GLocation(ECUMap.LOC_RawThrotPos				, 0x9A	, 1);
			add2GLocation(ECUMap.LOC_STFuelTrim					, 0x9F	, 1);
			add2GLocation(ECUMap.LOC_SavedHwBits1				, 0xA8	, 1);
			add2GLocation(ECUMap.LOC_SelectedLTFTVal			, 0xB0	, 1);
			add2GLocation(ECUMap.LOC_TBCrctdAirVolPerRev		, 0xB2	, 2);
			add2GLocation(ECUMap.LOC_SolenoidCtl				, 0xCE	, 1);
			add2GLocation(ECUMap.LOC_ManualOLFT					, 0xCF	, 1);
			add2GLocation(ECUMap.LOC_OBDReadiness				, 0xF1A6, 1);
			
			/* these ecus do not support alternate locations? */
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawKnock1				, 0xB7	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawKnock2				, 0xB8	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawKnock3				, 0xB9	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawKnock4				, 0xBA	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_SDFactor				, 0xD1	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_AvgAirVolPerRevX		, 0xD2	, 2);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_AvgAirVolPerRevZ		, 0xD3	, 2);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_AvgAirVolPerRevY		, 0xD6	, 2);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_OffsetCoolantTemp		, 0xD7	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawIntakeTempInput	, 0xD8	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RawBaroPressInput		, 0xD9	, 1);
			addLocation(ECUMap.ECU_95_V2_ID, ECUMap.LOC_RuntimeMask				, 0xF55A, 1);


			/* alias 2g names to known named guys */
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, ALL_2G_ECU_IDS, ECUMap.LOC_RawMDPSensor, "MDP Sensor");
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, ALL_2G_ECU_IDS, ECUMap.LOC_RawRrO2Volts, "Rear O2 Sensor");
			/* note baro is mixed aliased */
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, (ALL_2G_ECU_IDS & ~ECUMap.ECU_95_V1_ID), ECUMap.LOC_RawBaroPressInput, "Baro Pressure Sensor");
		}

		private static void add1GLocations()
		{
			add1GLocation(ECUMap.LOC_ToolIgnDelay				, 0x7A, 1);
			add1GLocation(ECUMap.LOC_AvgAirVolPerRev			, 0x07, 2);
			add1GLocation(ECUMap.LOC_IdleSetting				, 0x32, 1);
			add1GLocation(ECUMap.LOC_InjMask					, 0x3B, 1);
			add1GLocation(ECUMap.LOC_InjOnTime					, 0x3C, 2);
			add1GLocation(ECUMap.LOC_EngineState				, 0x29, 1);
			add1GLocation(ECUMap.LOC_KnockRetard				, 0x46, 1);
			add1GLocation(ECUMap.LOC_LTFuelTrim1				, 0x48, 1);
			add1GLocation(ECUMap.LOC_LTFuelTrim2				, 0x8C, 1);
			add1GLocation(ECUMap.LOC_LTFuelTrim3				, 0x49, 1);
			add1GLocation(ECUMap.LOC_LatestSpeed				, 0x85, 1);
			add1GLocation(ECUMap.LOC_LearnedIdleOffset			, 0x4A, 2);
			add1GLocation(ECUMap.LOC_LearnedIdleOffsetAC		, 0x4B, 2);
			add1GLocation(ECUMap.LOC_LongTermOctane				, 0x4E, 1);
			add1GLocation(ECUMap.LOC_MILCtl						, 0x53, 1);
			add1GLocation(ECUMap.LOC_OpenLoopEnrichment			, 0x59, 1);
			add1GLocation(ECUMap.LOC_RawBaroPress				, 0x65, 1);
			add1GLocation(ECUMap.LOC_RawBatVolts				, 0x66, 1);
			add1GLocation(ECUMap.LOC_RawCoolantTemp				, 0x67, 1);
			add1GLocation(ECUMap.LOC_RawFrO2Volts   			, 0x68, 1);
			add1GLocation(ECUMap.LOC_RawIntakeTemp   			, 0x69, 1);
			add1GLocation(ECUMap.LOC_RawMPR						, 0x6A, 2); // was two bytes incase you dont want to wait that long to read these from 8bit variables
			add1GLocation(ECUMap.LOC_RawThrotPos				, 0x6B, 1);
			add1GLocation(ECUMap.LOC_RawEGRTemp					, 0x8D, 1);
			add1GLocation(ECUMap.LOC_STFuelTrim					, 0x6E, 1);
			add1GLocation(ECUMap.LOC_AlteredHwBits1				, 0x05, 1);
			add1GLocation(ECUMap.LOC_LikeSavedHwBits1			, 0x4C, 1);
			add1GLocation(ECUMap.LOC_FromAlteredHwBits1			, 0x2F, 1);
			add1GLocation(ECUMap.LOC_SelectedLTFTVal			, 0x70, 1);
			add1GLocation(ECUMap.LOC_TBCrctdAirVolPerRev		, 0x75, 2);
			add1GLocation(ECUMap.LOC_SolenoidCtl				, 0x72, 1);
			add1GLocation(ECUMap.LOC_ManualOLFT					, 0x86, 1);
			add1GLocation(ECUMap.LOC_SDFactor					, 0x84, 1);
			add1GLocation(ECUMap.LOC_AvgAirVolPerRevX			, 0x81, 2);
			add1GLocation(ECUMap.LOC_AvgAirVolPerRevY			, 0x82, 2);
			add1GLocation(ECUMap.LOC_AvgAirVolPerRevZ			, 0x83, 2);
			add1GLocation(ECUMap.LOC_RawIntakeTempInput	, 0x87, 1);
			add1GLocation(ECUMap.LOC_RawBaroPressInput		, 0x88, 1);
			add1GLocation(ECUMap.LOC_RuntimeMask				, 0x8E, 1);
			add1GLocation(ECUMap.LOC_OffsetCoolantTemp			, 0x8F, 1);
			add1GLocation(ECUMap.LOC_MiscHwBits					, 0xF5B3, 1);

			/* alias names - unfortunatly these guys are overlapping and need to be managed some how here */
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, ECUMap.ECU_93_V1_ID, ECUMap.LOC_RawEGRTemp, "EGR Temp");
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, ECUMap.ECU_93_V1_ID, ECUMap.LOC_RawBaroPressInput, "Baro Pressure Sensor");
			addToAliasGroup(ECUMap.GRP_FiveVoltInput, ECUMap.ECU_93_V1_ID, ECUMap.LOC_RawFrO2Volts, "Front O2 Sensor");
		} // 1G locations

		protected internal static void add2GLocation(string name, int address, int width)
		{
			// One ECULocation is built with ECU_95_V1_ID, and the other 2G ids share that same
			// object, registered under their own hash name and hash address. Here locids = 0x03 &
			// ~0x01 = 0x02.
			ECULocation first = addLocation(ECU_95_V1_ID, name, address, width);
			int [] ids = ECU_IDS;
			for(
				int i = 0, size = ids.Length, locids = ALL_2G_ECU_IDS & ~ECU_95_V1_ID /* the other 2G ecus */;
				i < size;
				i++
			)
			{
				if((locids & ids[i]) != 0)
				{
					addLocation(
						ECULocation.getHashName(ids[i], name),
						ECULocation.getHashAddr(ids[i], address),
						ids[i],
						first
					);
				}
			}
		}

		protected internal static void add1GLocation(string name, int address, int width)
		{
			addLocation(ECU_93_V1_ID, name, address, width);
		}

		protected internal static ECULocation addLocation(int ecuid, string name, int address, int width)
		{
			ECULocation rv = new ECULocation(ecuid, name, address, width);
			addLocation(rv.getHashName(), rv.getHashAddr(), ecuid, rv);
			return rv;
		}

		protected internal static void addLocation(string hashName, int hashAddr, int ecuid, ECULocation loc)
		{
			// Hashtable.Add throws on a duplicate, so a name, or a nonzero address hash, may be
			// registered only once.
			if(locHashNamesByECUID[ecuid] == null) locHashNamesByECUID[ecuid] = new ArrayList();
			locHashNamesByECUID[ecuid].Add(hashName);
			locsByName.Add(hashName, loc);
			// A hash address of 0 means no address index; aliases pass 0 so they stay out of
			// locsByAddress.
			if(hashAddr != 0)
				locsByAddress.Add(hashAddr, loc);
		}

		protected internal static void addToAliasGroup(string groupName, int ecuidmask, string addrName, string addrDesc)
		{
			int [] ids = ECU_IDS;
			int size = ids.Length;
			ECULocation firstA = null;
			for(int i = 0; i < size; i++)
			{
				if((ecuidmask & ids[i]) != 0)
				{
					// The unchecked lookup is used because this runs inside init before
					// initialized is set; getLocByName would call init again and recurse.
					ECULocation eA = _getLocByName(ids[i], addrName);
					if(eA == null)
					{
						Console.WriteLine("addToAliasGroup: failed to find " + addrName + " for ecuid " + ids[i]);
						continue;
					}
					// The first match in ECU_IDS order decides the group width below.
					if(firstA == null) firstA = eA; // all locations must map to same address. cant alias something else!!
				}
			}
			
			if(firstA == null)
			{
				Console.WriteLine("addToAliasGroup: failed to find " + addrName + " for ecumask " + ecuidmask);
				return;
			}

			// The width is fixed by the first call that creates the group; later calls with
			// another width leave it as is. For GRP_FiveVoltInput, that first call is RawMDPSensor
			// on ECU_95_V1_ID, width 1.
			AliasGroup group = AliasGroup.getOrCreateGroup(groupName, firstA.getWidth());
			group.addEntry(ecuidmask, new AliasGroup.Entry(addrName, addrDesc));
		}


		public static ECULocation getLastAlias(ECULocation loc)
		{
			// This falls back to loc when no last alias name is stored or the name has no
			// location.
			string laliasName = drarono.data.Environment.getLastAliasName(loc.getName());
			if(laliasName == null)
				return loc;

			ECULocation lalias = (ECULocation) locsByName[loc.getHashName(laliasName)];
			if(lalias == null)
				return loc;

			return lalias;
		}
		

		protected internal static void addAlias(int ecuidmask, string aliasName, string aliasGroupName)
		{
			AliasGroup group = AliasGroup.getGroupByGroupName(aliasGroupName);
			if(group == null)
			{
				Console.WriteLine("addAlias: failed to find group named " + aliasGroupName);
				return;
			}
				int [] ecuids = ECU_IDS;
				for(
					int i = 0, size = ecuids.Length;
						i < size;
						i++
						)
				{
					if((ecuidmask & ecuids[i]) != 0)
					{
						ECULocation loc = new ECULocationAlias(
							ecuids[i], aliasName, group
							);
						addLocation(loc.getHashName(), 0, ecuids[i], loc);
					}
				}
		}

		/// <summary>
		/// Given a loc name find an alias group unless the loc is real hopefully
		/// and not an alias location.
		/// </summary>
		public static AliasGroup getAssociatedAliasGroup(int ecuid, string locName)
		{
			// A name registered as a group entry is found directly. Otherwise the name may be an
			// alias location that points at a group.
			AliasGroup group = AliasGroup.getGroupByLocName(ecuid, locName);
			if(group == null)
			{
				// loc might exist, verify and get its group!
				ECULocation loc = getLocByName(ecuid, locName);
				if(loc != null && loc.isAlias())
					group = ((ECULocationAlias)loc).getAliasGroup();
			}
			return group;
		}
		
		/// <summary>
		/// The result lists the group's entry names for ecuid first, then the names of alias
		/// locations that point at grp.
		/// </summary>
		public static ArrayList getAllAssociatedLocNames(int ecuid, AliasGroup grp)
		{
			ArrayList rv = new ArrayList();
			ArrayList entrylist = grp.getEntryList(ecuid);
			if(entrylist != null) // could be none! but now can still have a group with origional and alias loc members
			{
				for(int i = 0; i < entrylist.Count; i++)
				{
					rv.Add(
						((AliasGroup.Entry)entrylist[i]).getLocName()
						);
				}
			}
			ArrayList loclist = getECULocations(ecuid);
			for(int i = 0; i < loclist.Count; i++)
			{
				ECULocation l = (ECULocation)loclist[i];
				if(l is ECULocationAlias)
				{
					ECULocationAlias al = (ECULocationAlias)l;
					if(al.getAliasGroup() == grp)
					{
						rv.Add(al.getName());
					}
				}
			}
			return rv;
		}
		/// <summary>
		/// Mappings are followed until a name has no entry, so A to B to C ends at C. The mappings
		/// must not form a cycle, or this recursion never ends.
		/// </summary>
		private static string resolveOld(string name)
		{
			if(!oldNameMap.ContainsKey(name))
				return name ;
			name = (string)oldNameMap[name];
			return resolveOld(name);
		}
	} // end ECUMap

	public class ECULocationAlias  : ECULocation
	{
		internal AliasGroup group;

		/// <summary>
		/// An address of -1 marks an alias location, which has no memory address of its own.
		/// </summary>
		public ECULocationAlias (int _ecuid, string _name, AliasGroup _group) : base (_ecuid, _name, -1, _group.getWidth()){
			group = _group;
		}
		public override bool isAlias(){ return true; }
		public AliasGroup getAliasGroup(){ return group; }
	}

	/// <summary>
	/// Define a group of potential ECULocation names that refer to the same address for an ECU.
	/// You can add any number of address names, but only one can be read at a time by this class.
	/// The user "selects" the value from the group to use via Environment. This class provides
	/// the other part of this functionality. Currently the "base" hack is used to fit exisitng
	/// needs!
	/// </summary>
	public class AliasGroup
	{
		private static Hashtable groupsByGroupName = new Hashtable();
		/// <summary>
		/// This is keyed by hash name, so a location name may join only one group per ECU; a second
		/// Add throws.
		/// </summary>
		private static Hashtable groupsByLocName = new Hashtable();
		public static AliasGroup getOrCreateGroup(string _groupName, int _width)
		{
			AliasGroup group = getGroupByGroupName(_groupName);
			if(group == null)
			{
				group = new AliasGroup(_groupName, _width);
				groupsByGroupName.Add(_groupName, group);
			}
			return group;
		}

		public class Entry{
			private string locName;
			private string locDesc;
			public Entry(string _locName, string _locDesc){
				locName = _locName;
				locDesc = _locDesc;
			}
			public string  getLocName(){ return locName; }
			public string  getLocDesc(){ return locDesc; }
		}

		public void addEntry(int ecuidmask, Entry entry)
		{
			int [] ids = ECUMap.ECU_IDS;
			int size = ids.GetLength(0);
			for(int i = 0; i < size; i++)
			{
				if((ecuidmask & ids[i]) != 0)
				{
					getCreateEntryList(ids[i]).Add(entry);
					string hashname = ECULocation.getHashName(ids[i], entry.getLocName());
					groupsByLocName.Add(hashname, this);
				}
			}
		}

		public ArrayList getEntryList(int ecuid)
		{
			return entries[ecuid];
		}
		/// <summary>
		/// This is indexed by ecuid. A slot stays null until an entry is added for that ECU, so
		/// getEntryList can return null.
		/// </summary>
		private ArrayList[]		entries = new ArrayList[256];
		
		private AliasGroup(string _groupName, int _width)
		{
			setGroupName(_groupName);
			setWidth(_width);
			for(int i = 0; i < entries.GetLength(0); i++) entries[i] = null;
		}

		public static AliasGroup getGroupByGroupName(string name)
		{
			return (AliasGroup)groupsByGroupName[name];
		}
		public static AliasGroup getGroupByLocName(int ecuid, string name)
		{
			string hashname = ECULocation.getHashName(ecuid, name);
			return (AliasGroup)groupsByLocName[hashname];
		}

		private string			groupName;
		public string getGroupName(){ return groupName; }
		private void setGroupName(string _groupName){ groupName = _groupName; }
		private int				width;
		public int getWidth(){ return width; }
		private void setWidth(int _width){ width = _width; }
		
		private ArrayList getCreateEntryList(int ecuid)
		{
			if(entries[ecuid] == null) entries[ecuid] = new ArrayList();
			return entries[ecuid];
		}
	}
}
