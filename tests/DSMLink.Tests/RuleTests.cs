/*
 * Checks rules of the data layer without any screens: TOC merging and alias names, how Calcset
 * builds its list from the default string, the order of precedence between loaded and personal
 * CalcProps, and the prefs file reader. Tests that depend on settings call Setup.Settings first
 * and put back any shared property they change.
 */
using System.IO;
using drarono;
using drarono.data;
using drarono.ecucomm;
using Xunit;

namespace DSMLink.Tests
{
	public class RuleTests
	{
		[Fact]
		public void TocMergeAddsOnlyNewNamesAndAliasesStrip()
		{
			TOC toc = new TOC(1, new string[] { "RawMPR", "FourBarSensor(RawMDPSensor)" });
			// Merging appends only the names the TOC lacks, so RawMPR is not repeated.
			toc.merge(new TOC(1, new string[] { "RawMPR", "LatestSpeed" }));
			Assert.Equal(new string[] { "RawMPR", "FourBarSensor(RawMDPSensor)", "LatestSpeed" }, toc.getVals());
			Assert.Equal(2, toc.indexOf("FourBarSensor(RawMDPSensor)"));
			// An entry written as "Alias(Real)" counts as an alias.
			Assert.True(toc.isAlias(1));

			// Copies are stripped so that each result starts from the full merged TOC.
			TOC alias = new TOC(toc);
			alias.stripToAlias();
			TOC real = new TOC(toc);
			real.stripToReal();
			// stripToAlias keeps the part before the parentheses, and stripToReal keeps the part
			// inside them.
			Assert.Equal(new string[] { "RawMPR", "FourBarSensor", "LatestSpeed" }, alias.getVals());
			Assert.Equal(new string[] { "RawMPR", "RawMDPSensor", "LatestSpeed" }, real.getVals());
		}

		[Fact]
		public void CalcsetTakesItsDefaultListFromTheCommaString()
		{
			Setup.Settings();
			Environment.setDefaultCalcsetString("RPM,A/T D,LTFT Lo,NoSuchValue");
			Calcset calcset = Calcset.getInstance();
			Dataset.getInstance().forceNewTOC(new TOC(ECUMap.ECU_95_V1_ID, new string[] { "RawMPR", "SavedHwBits1" }));

			DisplayDesc[] descs = calcset.getDisplayDescs();
			// NoSuchValue is dropped from the list, while LTFT Lo stays listed but is disabled
			// under this TOC.
			Assert.Equal(new string[] { "RPM", "A/T D", "LTFT Lo" }, System.Array.ConvertAll(descs, d => d.getName()));
			Assert.True(descs[1].isEnabled());
			Assert.False(descs[2].isEnabled());
		}

		[Fact]
		public void CalcPropsPreferLoadedValuesAndKeepPersonalOnesLocal()
		{
			Setup.Settings();
			CalcProps.resetLoadedData();
			CalcProps.SetProperty(CalcProps.INJ_SG_PROPNAME, "0.70", true);
			// The loaded value (false) hides the personal one (true) until resetLoadedData removes
			// it.
			CalcProps.SetProperty(CalcProps.INJ_SG_PROPNAME, "0.90", false);
			Assert.Equal(0.90f, CalcProps.getFloatProperty(CalcProps.INJ_SG_PROPNAME));
			CalcProps.resetLoadedData();
			Assert.Equal(0.70f, CalcProps.getFloatProperty(CalcProps.INJ_SG_PROPNAME));

			CalcProps.SetProperty(CalcProps.DISTANCE_UNITS_PROPNAME, CalcProps.DISTANCE_UNITS_KILOMETER_VALUE, false);
			// Reloading the personal properties does not replace the loaded kilometer value.
			CalcProps.loadUserProps();
			Assert.Equal(CalcProps.DISTANCE_UNITS_KILOMETER_VALUE, CalcProps.getProperty(CalcProps.DISTANCE_UNITS_PROPNAME));
			// Restores miles, because CalcProps is shared with later tests.
			CalcProps.SetProperty(CalcProps.DISTANCE_UNITS_PROPNAME, CalcProps.DISTANCE_UNITS_MILES_VALUE, false);
		}

		[Fact]
		public void APrefsKeyGivenTwiceTakesItsLastValueAndAnOwnValueHidesItsDefault()
		{
			string file = Setup.TempFile("twice.prefs.txt");
			// When the same key appears twice, the later line wins.
			File.WriteAllText(file, "ECU.port=47000\nECU.port=47001\n");
			PersistedCaseProps prefs = new PersistedCaseProps(file);
			Assert.Equal("47001", prefs.getProperty("ECU.port"));

			Properties own = new Properties(prefs);
			own.setProperty("ECU.port", "47002");
			// A Properties built over the prefs as defaults lists only its own key, even though
			// the defaults hold the same key.
			Assert.Single(own.propertyNames());
		}
	}
}
