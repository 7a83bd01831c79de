/*
 * Builds and serves per-ECU catalogues of gauge descriptors, each pairing display settings (units,
 * range, precision) with a CalcRoutine that derives the value. The static constructor first
 * registers the specialized gauges, keeping each one only for ECU ids whose required locations
 * ECUMap accepts. It then adds a raw gauge for every ECU location not already covered by name, and
 * finally copies each ECU's name table into a name-sorted array. Lookups by ECU id and by name
 * read these tables, and getValidDisplayDescs checks each of an ECU's gauges against a
 * connection's TOC. Instance getters prefer the routine's own units, bounds and precision over the
 * stored ones.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using drarono.ecucomm;

namespace drarono.data
{
    /// <summary>
    /// A simple data class detailing an individual gauge: the units in which the physical value is
    /// displayed, the min and max values, the precision to which it is displayed, and a descriptive
    /// string (name) of the gauge.  Implements comparator for sorting.
    /// </summary>
    public class DisplayDesc
    {
        /// <summary>
        /// Key under which this gauge is stored in each ECU's name table, and the value compareTo
        /// and equals compare.
        /// </summary>
        public string name;
        /// <summary>
        /// Fallback range; getMin and getMax return these only when the routine reports no
        /// preferred bound.
        /// </summary>
        private float min;
        private float max;
        /// <summary>
        /// Fallback units, used by getUnits only when the routine's units are null.
        /// </summary>
        private string units;
        private int prec;
        /// <summary>
        /// One instance can sit in several ECUs' tables, so changing this flag changes the gauge
        /// for every ECU that shares it.
        /// </summary>
        private bool enabled = true;
        /// <summary>
        /// Set to true by the static constructor for the gauges it generates from bare ECU
        /// locations; isRaw and isRawDesc report it.
        /// </summary>
        public Boolean bRaw = false;
        /// <summary>
        /// Most getters dereference this without a null check, so an instance needs a routine
        /// before getUnits, getMin, getMax, getPrec or canCalculate are called.
        /// </summary>
        private CalcRoutine calcRoutine;
        private DisplayDesc desc;

        /// <summary>
        /// Map of display gauges, mapped by name, for each ECU.
        /// </summary>
        private static Hashtable[] _displayDescsByName = new Hashtable[256];

        /// <summary>
        /// Array of gauges for each ECU type.
        /// </summary>
        private static DisplayDesc[][] _displayDescs = new DisplayDesc[256][];

        /// <summary>
        /// Empty constructor;
        /// </summary>
        public DisplayDesc()
        {
            // Leaves calcRoutine null, so the routine-backed getters throw NullReferenceException
            // on an instance built only by this constructor.
            name = string.Empty;
            units = string.Empty;
            min = 0f;
            max = 0f;
            prec = 0;
            calcRoutine = null;
        }

        /// <summary>
        /// Constructor, given all parameters
        /// </summary>
        /// <param name="name1"></param>
        /// <param name="units1"></param>
        /// <param name="min1"></param>
        /// <param name="max1"></param>
        /// <param name="prec1"></param>
        public DisplayDesc(string name1, string units1, float min1, float max1, int prec1, CalcRoutine calcInstance)
        {
            name = name1;
            units = units1;
            min = min1;
            max = max1;
            prec = prec1;
            calcRoutine = calcInstance;
        }

        /// <summary>
        /// copy-well!
        /// </summary>
        /// <param name="desc"></param>
        public DisplayDesc(DisplayDesc desc)
        {
            // Copies every display setting, including the enabled and raw flags, so the copy
            // starts in the same state as the source.
            name = desc.name;
            units = desc.units;
            min = desc.min;
            max = desc.max;
            prec = desc.prec;
            enabled = desc.enabled;
            bRaw = desc.bRaw;
            try
            {
                // The routine is cloned so the copy gets its own routine instance. A null source
                // routine or a failing Clone lands in the catch, which shows a message box and
                // leaves calcRoutine null.
                calcRoutine = (CalcRoutine)desc.calcRoutine.Clone();
            }
            catch (Exception)
            {
                MessageBox.Show("Internal Error: Secondary calcRoutine instantiation failed: ", "mal");
            }
        }

        /// <summary>
        /// Returns this.name.compareTo(obj.name)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int compareTo(object obj)
        {
            // Uses string.CompareTo, which is culture-sensitive. Passing anything other than a
            // DisplayDesc throws InvalidCastException.
            return name.CompareTo(((DisplayDesc)obj).getName());
        }

        /// <summary>
        /// Returns name1.equals(name2).
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Boolean equals(Object obj)
        {
            // Reference equality short-circuits; otherwise the names are compared with
            // string.Equals, which is ordinal. A null argument reaches getName on a null reference
            // and throws.
            return (obj == this || ((DisplayDesc)obj).getName().Equals(name));
        }

        /// <summary>
        /// Returns a formatted string representing the given value (after clipping).
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string getDisplayString(float val)
        {
            // Clamps to the effective bounds before formatting. For RPM with no preferred bounds
            // from its routine, 12000 becomes 10000, which is then formatted to 0 decimals. A NaN
            // fails both comparisons and passes through unclamped.
            if (val < getMin()) val = getMin();
            else if (val > getMax()) val = getMax();
            return Formatter.format(val, getPrec());
        }

        /// <summary>
        /// name accessor.
        /// </summary>
        /// <returns></returns>
        public string getName()
        {
            return name;
        }

        /// <summary>
        /// units accessor.
        /// </summary>
        /// <returns></returns>
        public string getUnits()
        {
            // A non-null unit string from the routine overrides the units given at construction.
            if (calcRoutine.getUnits() != null)
            {
                return calcRoutine.getUnits();
            }
            else
            {
                return units;
            }
        }

        /// <summary>
        /// min accessor.
        /// </summary>
        /// <returns></returns>
        public float getMin()
        {
            // int.MinValue serves as the routine's "no preference" value; any other value replaces
            // the stored min.
            return (calcRoutine.getPreferredMin() != int.MinValue ?
                calcRoutine.getPreferredMin() : min);
        }

        /// <summary>
        /// max accessor.
        /// </summary>
        /// <returns></returns>
        public float getMax()
        {
            // int.MaxValue serves as the routine's "no preference" value for the upper bound.
            return (calcRoutine.getPreferredMax() != int.MaxValue ?
                calcRoutine.getPreferredMax() : max);
        }

        /// <summary>
        /// does it have property edit panels?
        /// </summary>
        /// <returns></returns>
        public Boolean hasPropertyEditPanels()
        {
            return calcRoutine.hasPropertyEditPanels();
        }

        /// <summary>
        /// accessor for property-editpanels
        /// </summary>
        /// <returns></returns>
        public ArrayList getPropertyEditPanels()
        {
            return calcRoutine.getPropertyEditPanels();
        }

        /// <summary>
        /// prec accessor.
        /// </summary>
        /// <returns></returns>
        public int getPrec()
        {
            // -1 serves as the routine's "no preference" value for precision; any other value,
            // including 0, overrides the stored precision.
            return (calcRoutine.getPreferredPrec() != -1 ?
                calcRoutine.getPreferredPrec() : prec);
        }

        /// <summary>
        /// calcRoutine accessor.
        /// </summary>
        /// <returns></returns>
        public CalcRoutine getCalcRoutine()
        {
            return calcRoutine;
        }

        /// <summary>
        /// Return the names of ECU locations consulted when generating this display data.
        /// </summary>
        /// <returns></returns>
        public string[] getReqLocs(int ecuid)
        {
            // Delegates to the routine, which decides the required locations per ECU id.
            return calcRoutine.getReqLocs(ecuid);
        }

        /// <summary>
        /// has this gauge been enabled for collection and display?
        /// </summary>
        /// <returns></returns>
        public Boolean isEnabled()
        {
            return enabled;
        }

        /// <summary>
        /// modify whether to collect and display this pseudo ecu-location
        /// </summary>
        /// <param name="val"></param>
        public void setEnabled(Boolean val)
        {
            enabled = val;
        }

        /// <summary>
        /// Was this created as a raw ecu data stream?
        /// </summary>
        /// <returns></returns>
        public Boolean isRaw()
        {
            return bRaw;
        }

        /// <summary>
        /// Can this da calculate values, given the specified table of contents?
        /// </summary>
        /// <param name="toc"></param>
        /// <returns></returns>
        public Boolean canCalculate(TOC toc)
        {
            // The gauge can be computed only if every required location appears in the TOC. For
            // example, one missing name among three returns false at once. An empty requirement
            // list returns true.
            string[] reqLocs = calcRoutine.getReqLocs(toc.getECUID());
            for (int i = 0; i < reqLocs.Length; i++)
            {
                if (toc.indexOf(reqLocs[i]) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Return the DisplayDesc descriptors valid for the given ECU type.
        /// </summary>
        /// <param name="ecuid"></param>
        /// <returns></returns>
        public static DisplayDesc[] getDisplayDescs(int ecuid)
        {
            // Returns the stored, name-sorted array itself, so changes to its elements are seen by
            // every caller. The slot is null for an id that is not in ECUMap.ECU_IDS.
            return _displayDescs[ecuid];
        }

        /// <summary>
        /// Given a new ECU connection, answer whether the given display descriptors are valid for
        /// this new TOC.
        /// </summary>
        /// <param name="newToc"></param>
        /// <returns></returns>
        public static Boolean[] getValidDisplayDescs(TOC newToc)
        {
            // Holds the TOC's monitor during the checks, which only excludes other code that also
            // locks this same TOC.
            lock (newToc)
            {
                DisplayDesc[] dds = DisplayDesc.getDisplayDescs(newToc.getECUID());
                // The result runs parallel to getDisplayDescs for the same ECU id: valids[i] tells
                // whether dds[i] can be calculated.
                Boolean[] valids = new Boolean[dds.Length];
                for (int i = 0; i < dds.Length; i++)
                {
                    DisplayDesc dd = dds[i];
                    valids[i] = dd.canCalculate(newToc);
                }
                return valids;
            }
        }

        /// <summary>
        /// Get the DisplayDesc by name from the list of track-able channels.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DisplayDesc getDisplayDescByName(int ecuid, string name)
        {
            // Returns null for a name not registered for this ECU. The id's table must exist,
            // which the static constructor ensures for every id in ECUMap.ECU_IDS.
            return (_displayDescsByName[ecuid].ContainsKey(name) ?
                (DisplayDesc)_displayDescsByName[ecuid][name] : null);
        }

        /// <summary>
        /// Return whether this itemname has been defined as a raw data value.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Boolean isRawDesc(int ecuid, string name)
        {
            DisplayDesc dd = getDisplayDescByName(ecuid, name);
            // An unknown name counts as not raw rather than throwing.
            return dd == null ? false : dd.isRaw();
        }

        //
        // create the array of display descriptors
        //
        static DisplayDesc()
        {
            // Specialized gauges are registered before the raw pass below, so their names take
            // precedence and the raw pass skips those locations.
            addDesc("RPM", "rpm", 0, 10000, 0, new data.Calcroutines.RPMCalc());
            addDesc("InjOn", "ms", 0, 20, 2, new data.Calcroutines.InjCalc());
            addDesc("InjDuty", "%", 0, 200, 1, new data.Calcroutines.DutyCycleCalc());
            addDesc("Timing", "deg", -10, 50, 1, new data.Calcroutines.TimingAdvCalc());
            addDesc("AirFlow", "g/s", 0, 400, 1, new data.Calcroutines.AirflowCalc());
            addDesc("MAFRaw", "hz", -300, 4000, 1, new data.Calcroutines.RawHzCalc());
            addDesc("MAFComp", "hz", -300, 4000, 1, new data.Calcroutines.CompHzCalc());
            addDesc("MAFSD", "hz", -300, 4000, 1, new data.Calcroutines.SDHzCalc());
            addDesc("MAF", "hz", -300, 4000, 1, new data.Calcroutines.FinalHzCalc());
            addDesc("HP", "hp", 0, 700, 1, new data.Calcroutines.HorsepowerCalc());
            addDesc("Torque", "ft-lb", 0, 700, 1, new data.Calcroutines.TorqueCalc());
            addDesc("FrontO2", "v", 0, 1.1f, 2, new data.Calcroutines.FrontO2Calc());
            addDesc("RearO2", "v", 0, 1.1f, 2, new data.Calcroutines.RearO2Calc());
            addDesc("IntTemp", "F", -40, 420, 0, new data.Calcroutines.IntakeTempCalc());
            addDesc("CoolTmp", "F", -40, 420, 0, new data.Calcroutines.CoolantTempCalc());
            addDesc("OffsetCoolTmp", "F", -40, 420, 0, new data.Calcroutines.OffsetCoolantTempCalc());
            addDesc("Speed", "mph", 0, 200, 1, new data.Calcroutines.VehicleSpeedCalc());
            addDesc("Baro", "in/Hg", 20, 32.5f, 2, new data.Calcroutines.BaroCalc());
            addDesc("Battery", "v", 0, 18.0f, 2, new data.Calcroutines.BatVoltsCalc());
            addDesc("Knock", "deg", 0, 15, 1, new data.Calcroutines.KnockRetardCalc());

            // Entries sharing a name give 2G and 1G ECUs different bit sources. Each entry is kept
            // only for ECU ids where its routine's required locations pass ECUMap.validNames. If
            // both entries passed for the same id, the second Add would hit the duplicate-key
            // message box in addDesc.
            addDesc("IdleSw", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    128));
            addDesc("IdleSw", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "AlteredHwBits1",
                    128));
            addDesc("KeyStart", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    64,
                    true));
            addDesc("KeyStart", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "AlteredHwBits1",
                    64,
                    true));
            addDesc("KeyOn", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    2,
                    true));
            addDesc("KeyOn", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "LikeSavedHwBits1",
                    2,
                    true));
            addDesc("A/T D", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    32,
                    true));
            addDesc("A/T D", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "LikeSavedHwBits1",
                    32,
                    true));
            // The mask combines the ECU id bit 2 with all 1G ids, so this gauge is offered to that
            // one id as well as to the 1G group.
            addDesc("CltchSw", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    2 | ECUMap.ALL_1G_ECU_IDS,
                    "RuntimeMask",
                    4,
                    true));
            addDesc("A/C comp", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    16,
                    true));
            addDesc("A/C comp", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "AlteredHwBits1",
                    16,
                    true));
            addDesc("P/S load", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SavedHwBits1",
                    8));
            addDesc("P/S load", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "FromAlteredHwBits1",
                    8));
            addDesc("OpenLoop", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "EngineState",
                    128,
                    true));
            addDesc("OpenLoop", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "EngineState",
                    128,
                    true));
            addDesc("Inj1Enabled", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_ECU_IDS,
                    "InjMask",
                    1));
            addDesc("Inj2Enabled", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_ECU_IDS,
                    "InjMask",
                    8));
            addDesc("Inj3Enabled", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_ECU_IDS,
                    "InjMask",
                    2));
            addDesc("Inj4Enabled", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_ECU_IDS,
                    "InjMask",
                    4));
            // These readiness gauges read different bits of the same location, named by an ECUMap
            // constant rather than a literal.
            addDesc("OBDCatRdy", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    ECUMap.LOC_OBDReadiness,
                    1,
                    true));
            addDesc("OBDO2Rdy", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    ECUMap.LOC_OBDReadiness,
                    32,
                    true));
            addDesc("OBDO2HtrRdy", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    ECUMap.LOC_OBDReadiness,
                    64,
                    true));
            addDesc("OBDEGRRdy", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    ECUMap.LOC_OBDReadiness,
                    128,
                    true));
            // Each LTFTCalc is bound to the location it reads, so one routine type serves several
            // gauges.
            addDesc("SelectedLTFT", "%", -40, 40, 1, new data.Calcroutines.LTFTCalc("SelectedLTFTVal"));
            addDesc("LTFT Lo", "%", -40, 40, 1, new data.Calcroutines.LTFTCalc("LTFuelTrim1"));
            addDesc("LTFT Mid", "%", -40, 40, 1, new data.Calcroutines.LTFTCalc("LTFuelTrim2"));
            // Uses the masked overload, so only 1G ECU ids are tried for this gauge; the calls
            // without a mask try every id in ECUMap.ALL_ECU_IDS.
            addDesc(ECUMap.ALL_1G_ECU_IDS, "LTFT Hi", "%", -40, 40, 1, new data.Calcroutines.LTFTCalc("LTFuelTrim3"));
            addDesc("STFT", "%", -40, 40, 1, new data.Calcroutines.STFTCalc());
            addDesc("OLFT", "%", -70, 70, 1, new data.Calcroutines.OLFTCalc());
            addDesc("StockOLFT", "%", -70, 70, 1, new data.Calcroutines.StockOLFTCalc());
            addDesc("UserOLFT", "%", -70, 70, 1, new data.Calcroutines.UserOLFTCalc());
            addDesc("AirFlowPerRev", "g/rev", 0, 5.0f, 2, new data.Calcroutines.AirflowPerRevCalc());

            addDesc("FuelPresSol", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SolenoidCtl",
                    16,
                    true));
            addDesc("FuelPresSol", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    ECUMap.LOC_MiscHwBits,
                    16,
                    true));
            addDesc("WGSolenoid", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SolenoidCtl",
                    32,
                    true));
            addDesc("WGSolenoid", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "MILCtl",
                    4,
                    true));
            addDesc("EGRSolenoid", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    ECUMap.LOC_MiscHwBits,
                    4,
                    true));
            addDesc("FuelPmpRly", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "SolenoidCtl",
                    128,
                    true));
            addDesc("FuelPmpRly", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "SolenoidCtl",
                    16,
                    true));
            addDesc("O2Htr2", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "MILCtl",
                    1));
            addDesc("O2Htr1", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "MILCtl",
                    2));
            addDesc("ACClutch", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "MILCtl",
                    4));
            addDesc("ACClutch", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "SolenoidCtl",
                    32,
                    true));
            addDesc("RadiatorFan", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "MILCtl",
                    8));
            addDesc("MIL", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_2G_ECU_IDS,
                    "MILCtl",
                    16,
                    true));
            addDesc("MIL", "-", -1, 2, 0,
                new data.Calcroutines.BitCalc(
                    ECUMap.ALL_1G_ECU_IDS,
                    "MILCtl",
                    8,
                    true));
            addDesc("ThrotPos", "%", 0, 100, 0, new data.Calcroutines.ThrotPosCalc());
            addDesc("TPSvolts", "v", 0, 5.0f, 2, new data.Calcroutines.TPSVoltsCalc());
            addDesc("Mileage", "mpg", 0, 40, 0, new data.Calcroutines.GasMileageCalc());
            addDesc("MDPSensor", "inHg", 0, 40, 0, new data.Calcroutines.MDPCalc());

            addDesc("AVC-R", "psi", -14.7f, 40, 1, new data.Calcroutines.AVCRCalc());

            addDesc("FourBar", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.FourBarCalc());
            addDesc("GM3Bar", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.GM3BarCalc());
            addDesc("GM33Bar", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.GM33BarCalc());
            addDesc("AEM35Bar", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.AEM35BarCalc());
            addDesc("AEM5Bar", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.AEM5BarCalc());
            addDesc("ApexELBoost", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.ApexELBoostCalc());
            addDesc("ApexELEGT", "C", 235, 1300, 0, new data.Calcroutines.ApexELEGTCalc());
            addDesc("GreddyBoost60", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.Greddy60mmBoostCalc());
            addDesc("GreddyBoost52", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.Greddy52mmBoostCalc());
            addDesc("BoostEst", "-inHg/+psi", -30, 40, 1, new data.Calcroutines.BoostEstCalc());

            // One CompandedKnockLCalc per channel, each bound to its own location name, with a
            // fixed 0 to 255 range and no decimals.
            addDesc("RawKnock1", "-", 0, 255, 0, new data.Calcroutines.CompandedKnockLCalc("RawKnock1"));
            addDesc("RawKnock2", "-", 0, 255, 0, new data.Calcroutines.CompandedKnockLCalc("RawKnock2"));
            addDesc("RawKnock3", "-", 0, 255, 0, new data.Calcroutines.CompandedKnockLCalc("RawKnock3"));
            addDesc("RawKnock4", "-", 0, 255, 0, new data.Calcroutines.CompandedKnockLCalc("RawKnock4"));

            // ListRawCalc is bound to the named location; the range 0 to 255 and 0 decimals apply
            // unless the routine reports its own.
            addDesc("ISCPosition", "-", 0, 255, 0, new data.Calcroutines.ListRawCalc("IdleSetting"));
            addDesc("LrndIdleAdj", "-", 0, 255, 0, new data.Calcroutines.ListRawCalc("LearnedIdleOffset"));
            addDesc("LrndIdleAdjAC", "-", 0, 255, 0, new data.Calcroutines.ListRawCalc("LearnedIdleOffsetAC"));
            addDesc("Octane", "-", 0, 255, 0, new data.Calcroutines.ListRawCalc("LongTermOctane"));

            addDesc("TechEdgeWB", ":1", 9, 18, 1, new data.Calcroutines.TechEdgeWidebandCalc());
            addDesc("TEWBLin", ":1", 9, 18, 1, new data.Calcroutines.TechEdgeLinWBCalc());
            addDesc("AEMWB", ":1", 9, 18, 1, new data.Calcroutines.AEMWidebandCalc());
            addDesc("AEMWBgauge", ":1", 9, 18, 1, new data.Calcroutines.AEMWidebandGaugeCalc());
            addDesc("AEMWBgaugeR1", ":1", 9, 18, 1, new data.Calcroutines.AEMWidebandGaugeRev1Calc());
            addDesc("DynoJetWB", ":1", 9, 18, 1, new data.Calcroutines.DynoJetWBCalc());
            addDesc("FJOWB", ":1", 9, 18, 1, new data.Calcroutines.FJOWidebandCalc());
            addDesc("PLXWB", ":1", 9, 18, 1, new data.Calcroutines.PLXWidebandCalc());
            addDesc("ZT2WB", ":1", 9, 18, 1, new data.Calcroutines.ZeitronixZT2WBCalc());
            addDesc("A/F Ratio", ": 1", 9, 18, 2, new data.Calcroutines.AirFuelRatioCalc());

            // automatically create 'raw' desc's for any ecu locations w/o specialized calcRoutines
            Hashtable map = new Hashtable();
            // Raw pass: every location of every ECU that no specialized gauge already covers by
            // name gets a raw gauge.
            for (int i = 0; i < ECUMap.ECU_IDS.Length; ++i)
            {
                int ecuid = ECUMap.ECU_IDS[i];
                ArrayList locs = ECUMap.getECULocations(ecuid);
                // ECU ids with no location list get no raw gauges; the final loop still gives them
                // empty tables.
                if (locs == null) { continue; }
                int size = locs.Count;
                for (int j = 0; j < size; j++)
                {
                    ECULocation loc = (ECULocation)locs[j];
                    string locName = loc.getName();
                    // The table must exist before getDisplayDescByName, which indexes it without a
                    // null check.
                    if (_displayDescsByName[ecuid] == null) _displayDescsByName[ecuid] = new Hashtable();
                    // A name already registered for this ECU, whether specialized or raw, is left
                    // as is.
                    if (getDisplayDescByName(ecuid, locName) != null)
                    {
                        continue;
                    }
                    // ECUs with a same-named location share one raw DisplayDesc and one RawCalc,
                    // found through this temporary map.
                    DisplayDesc existing = (DisplayDesc)map[locName];
                    data.Calcroutines.RawCalc calcRoutine = null;
                    if (existing != null)
                    {
                        calcRoutine = (data.Calcroutines.RawCalc)existing.getCalcRoutine();
                    }
                    else
                    {
                        calcRoutine = new data.Calcroutines.RawCalc(locName);
                        // The range comes from the width of the location in the first ECU that
                        // creates the gauge. For example, width 2 gives 0 to 0xFFFF (65535), and
                        // any other width gives 0 to 0xFF (255). Later ECUs reuse that range.
                        if (loc.getWidth() == 2)
                            existing = new DisplayDesc(locName, "raw", 0, 0xFFFF, 0, calcRoutine);
                        else
                            existing = new DisplayDesc(locName, "raw", 0, 0xFF, 0, calcRoutine);
                        map.Add(locName, existing);
                    }

                    // Adds the shared instance to this ECU's table, then records the ECU id on the
                    // routine so the routine knows each ECU the gauge serves.
                    addDesc(ecuid, existing);
                    if (calcRoutine != null) calcRoutine.addECUID(ecuid);
                    // The flag is set on the shared instance, so it holds for every ECU it was
                    // added to.
                    existing.bRaw = true;
                }
            }
            // The map is only needed to share instances during this pass.
            map.Clear();

            // create the actual lists from the hashtables
            for (int i = 0; i < ECUMap.ECU_IDS.Length; ++i)
            {
                int ecuid = ECUMap.ECU_IDS[i];
                // An ECU id that never received a table gets a synchronized empty table and an
                // empty array, so later lookups by that id find an object rather than null.
                if (_displayDescsByName[ecuid] == null)
                {
                    _displayDescsByName[ecuid] = Hashtable.Synchronized(new Hashtable());
                    _displayDescs[ecuid] = new DisplayDesc[0];
                    continue;
                }
                int size = _displayDescsByName[ecuid].Count;
                string[] names = new string[size];
                int index = 0;
                // Collects the keys into an array because a Hashtable enumerates in no defined
                // order.
                foreach (string name in _displayDescsByName[ecuid].Keys)
                    names[index++] = name;
                // Array.Sort on strings uses the current culture's comparison, which sets the
                // order getDisplayDescs returns.
                System.Array.Sort(names);

                // Rebuilds the array in sorted-name order from the same instances held in the
                // table, so the array and the table share objects.
                _displayDescs[ecuid] = new DisplayDesc[size];
                for (int j = 0; j < size; ++j)
                    _displayDescs[ecuid][j] = (DisplayDesc)_displayDescsByName[ecuid][names[j]];
            }
        }

        /// <summary>
        /// ECU ids act as bit flags: an id is tried only if it shares a bit with the mask. For
        /// example, id 4 passes a mask of 6 but not a mask of 2. A gauge is added for an id only
        /// when its routine returns required locations for that id and ECUMap.validNames accepts
        /// them.
        /// </summary>
        private static void addSupportedDesc(int ecuidMask, DisplayDesc desc)
        {
            for (int i = 0; i < ECUMap.ECU_IDS.Length; ++i)
            {
                int ecuid = ECUMap.ECU_IDS[i];
                if ((ecuid & ecuidMask) == 0) continue;
                string[] locs = desc.getReqLocs(ecuid);
                // Null locations, or a null first name, mean the routine does not apply to this
                // ECU id, so the gauge is skipped for it.
                if (locs != null && locs[0] != null && ECUMap.validNames(ecuid, locs))
                {
                    addDesc(ecuid, desc);
                }
            }
        }

        /// <summary>
        /// Creates the table on first use, and also replaces an empty one. Hashtable.Add throws on
        /// a duplicate or null name; the catch reports this in a message box and leaves the earlier
        /// entry in place.
        /// </summary>
        private static void addDesc(int ecuid, DisplayDesc desc1)
        {
            try
            {
                if (_displayDescsByName[ecuid] == null || _displayDescsByName[ecuid].Count == 0) _displayDescsByName[ecuid] = new Hashtable();
                _displayDescsByName[ecuid].Add(desc1.getName(), desc1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERRRRRRRR" + (ex.InnerException != null ? ex.InnerException.Message : ex.Message), "mal");
            }

        }

        /// <summary>
        /// Creates one instance and offers it to every ECU id, so all ECUs that accept it share the
        /// same object.
        /// </summary>
        private static void addDesc(string name, string units, float min, float max, int prec, CalcRoutine calcInstance)
        {
            DisplayDesc desc = new DisplayDesc(name, units, min, max, prec, calcInstance);
            addSupportedDesc(ECUMap.ALL_ECU_IDS, desc);
        }

        /// <summary>
        /// Same as the overload above, but only ECU ids within the given mask are considered.
        /// </summary>
        private static void addDesc(int ecuid, string name, string units, float min, float max, int prec, CalcRoutine calcInstance)
        {
            DisplayDesc desc = new DisplayDesc(name, units, min, max, prec, calcInstance);
            addSupportedDesc(ecuid, desc);
        }
    }
}
