/*
 * Checks the drug library against the shipped drug file: DrugListManager's lookups and its route
 * registry, DrugList's catalogue listings and searches, the packing of alias names, and
 * Concentration's dose, amount and rate conversions. Lookups by drug or RFID use the shipped data
 * through the shared catalogue, while conversion tests build their own concentrations from deep
 * copies so their changes never reach the shared entries. Tests using DrugListManager's static
 * calls first assert that Instance is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zalrevel.DL.Enumerations;
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib.Tests
{
    public class DrugTests
    {
        /// <summary>
        /// One catalogue shared by every test; tests that need untouched values build their own
        /// concentrations through fresh.
        /// </summary>
        static DrugList catalogue = DrugList.get();

        static DrugAdminInfo admin(DrugEnum drug, AdminTypeEnum route, string rfid = null, EditionEnum edition = EditionEnum.STANDARD)
        {
            // The entry has no maximum; fields not given keep their enum defaults, so the edition
            // is STANDARD unless passed.
            return new DrugAdminInfo(new DrugAdminInfoType { DrugId = drug, AdminType = route, RFID = rfid, Edition = edition }, null);
        }

        /// <summary>
        /// A concentration of the shipped data that nothing has asked anything yet.
        /// </summary>
        static Concentration fresh(DrugEnum drug, AdminTypeEnum route)
        {
            // DeepCopy gives the concentration its own UnitValues, so nothing it changes reaches
            // the shipped default list.
            return new Concentration(DrugListManager.findDrugAdminInfo(DrugListManager.getDefaultAdminList(), drug, route).DeepCopy());
        }

        /// <summary>
        /// As fresh, with a default dose of zero.
        /// </summary>
        static Concentration freshWithNoDefault(DrugEnum drug, AdminTypeEnum route)
        {
            DrugAdminInfo info = DrugListManager.findDrugAdminInfo(DrugListManager.getDefaultAdminList(), drug, route).DeepCopy();
            // Zeroing acts on the copy; done on the shipped entry it would change the default that
            // every later test sees.
            info.defaultValue.value = 0;
            return new Concentration(info);
        }

        [Fact]
        public void DrugLibraryAnswersLookupsFromTheDrugFile()
        {
            Assert.NotNull(DrugListManager.Instance);
            Assert.Equal("NaHCO3", DrugListManager.getDrugName(DrugEnum.SodiumBicarbonate));
            Assert.Equal(DrugCategoryEnum.ELECTROLYTE, DrugListManager.getDrugCategory(DrugEnum.SodiumBicarbonate));
            // Sodium bicarbonate has a molar mass of 84 g/mol, while Fentanyl has none and gives
            // null.
            Assert.Equal("84 g/mol", DrugListManager.gramPrMol(DrugEnum.SodiumBicarbonate).toString());
            Assert.Null(DrugListManager.gramPrMol(DrugEnum.Fentanyl));
            Assert.Equal("DopamineConcentration", DrugListManager.getVariableConcentrationName(DrugEnum.Dopamine));
            Assert.Equal("DopamineNebulizerConcentration", DrugListManager.getVariableConcentrationNebulizerName(DrugEnum.Dopamine));
            Assert.Equal("Dopamine", DrugListManager.getVariableBase(DrugEnum.Dopamine));
            Assert.True(DrugListManager.getConvertVolumeToAmount(DrugEnum.Lidocaine));
            Assert.False(DrugListManager.getConvertVolumeToAmount(DrugEnum.Fentanyl));
            Assert.True(DrugListManager.getAvailableInEdition(DrugEnum.Adrenaline));
            Assert.True(DrugListManager.getAvailableInDemo(DrugEnum.Dopamine));
            Assert.False(DrugListManager.getAvailableInDemo(DrugEnum.Fentanyl));
            // Ketamine is outside the edition, which keeps it out of the catalogue listings and
            // searches further down.
            Assert.False(DrugListManager.getAvailableInEdition(DrugEnum.Ketamine));
        }

        [Fact]
        public void AnUnknownDrugIsLoggedAndGivesNothing()
        {
            Assert.NotNull(DrugListManager.Instance);
            using (var log = new LogCapture())
            {
                // An unknown drug gives empty text, null or false and logs that it was not found,
                // whereas getDrugCategory throws instead.
                Assert.Equal("", DrugListManager.getDrugName(DrugEnum.CustomDrug1));
                Assert.Null(DrugListManager.gramPrMol(DrugEnum.CustomDrug1));
                Assert.Equal("", DrugListManager.getVariableBase(DrugEnum.CustomDrug1));
                Assert.False(DrugListManager.getConvertVolumeToAmount(DrugEnum.CustomDrug1));
                Assert.False(DrugListManager.getAvailableInEdition(DrugEnum.CustomDrug1));
                Assert.Contains("Drug \"CustomDrug1\" was not found!", log.Lines);
                Assert.Throws<Exception>(() => DrugListManager.getDrugCategory(DrugEnum.CustomDrug1));
            }
        }

        [Fact]
        public void RouteRegistryKeepsOneEntryARoute()
        {
            Assert.NotNull(DrugListManager.Instance);
            List<DrugAdminInfo> list = new List<DrugAdminInfo>();
            DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInfusion, "F1"));
            Assert.True(DrugListManager.drugHasAdminstration(list, DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInfusion));
            Assert.False(DrugListManager.drugHasAdminstration(list, DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInjection));
            Assert.Same(list[0], DrugListManager.findDrugAdminInfo(list, DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInfusion));

            using (var log = new LogCapture())
            {
                // An intraosseous infusion counts as repeating the venous infusion already listed:
                // the list stays at one entry and the repeat is logged.
                DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.Fentanyl, AdminTypeEnum.AdministerationIntraosseousInfusion));
                Assert.Single(list);
                Assert.Contains("The adminroute \"AdministerationIntraosseousInfusion\" is repeated for the drug: \"Fentanyl\"", log.Lines);
            }
        }

        [Fact]
        public void RouteRegistryFiltersEditionsAndLogsDuplicatesAndUnknownDrugs()
        {
            Assert.NotNull(DrugListManager.Instance);
            List<DrugAdminInfo> list = new List<DrugAdminInfo>();
            using (var log = new LogCapture())
            {
                // An ADVANCED entry is dropped without a log line, since the configured edition is
                // STANDARD and only editions at or below it are kept.
                DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInjection, "X", EditionEnum.ADVANCED));
                Assert.Empty(list);
                Assert.Empty(log.Lines);

                DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInjection, "X"));
                // A second drug with the same RFID is still added, but the clash is logged once.
                DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.Heparin, AdminTypeEnum.AdministerationVenousInfusion, "X"));
                Assert.Equal(2, list.Count);
                Assert.Single(log.Lines, line => line.StartsWith("Duplicate RFID code for Drug \"Heparin\" \"X\""));

                // A drug with no drug information is added all the same and logged as not
                // initialized.
                DrugListManager.insertAdminInfo(null, ref list, admin(DrugEnum.CustomDrug2, AdminTypeEnum.AdministerationVenousInjection));
                Assert.Equal(3, list.Count);
                Assert.Contains("The drug CustomDrug2 is used, but not initialized.", log.Lines);
            }
        }

        [Fact]
        public void CustomDrugsAreNumberedOneToFour()
        {
            // Numbers 1 to 4 map to the four custom drugs; 0 and 5 throw.
            Assert.Equal(DrugEnum.CustomDrug1, DrugListManager.findCustomDrugEnumByNumber(1));
            Assert.Equal(DrugEnum.CustomDrug4, DrugListManager.findCustomDrugEnumByNumber(4));
            Assert.Throws<Exception>(() => DrugListManager.findCustomDrugEnumByNumber(0));
            Assert.Throws<Exception>(() => DrugListManager.findCustomDrugEnumByNumber(5));
        }

        [Fact]
        public void CatalogueListsTheDrugsSortedAndByCategory()
        {
            // Display names come back in alphabetical order, and Ketamine is absent.
            Assert.Equal(new[] { "Adrenaline", "Dopamine", "Fentanyl", "Heparin", "Lidocaine", "Rocuronium", "Sodium bicarbonate" },
                catalogue.getDrugs().Select(d => d.ToString()));
            Assert.Equal(new[] { "Adrenaline", "Dopamine" },
                catalogue.getDrugsByCategory(DrugCategoryEnum.CARDIOVASCULAR).Select(d => d.getName()));
            Assert.DoesNotContain(catalogue.getDrugsByCategory(DrugCategoryEnum.ANAESTHETIC), d => d.getId() == DrugEnum.Ketamine);

            // Names come from the translation table; an enum value with no text becomes ¤, the
            // type name and the number.
            Assert.Equal("Electrolytes", catalogue.getCategoryName(DrugCategoryEnum.ELECTROLYTE));
            Assert.Equal("Intravenous infusion", catalogue.getRouteName(AdminTypeEnum.AdministerationVenousInfusion));
            Assert.Equal("Any route", Tools.Translate(Drug.AnyRoute));
            Assert.Equal("¤DrugCategoryEnum_99", Tools.Translate((DrugCategoryEnum)99));
        }

        [Fact]
        public void CatalogueFindsDrugsByNameAliasEnumAndRfid()
        {
            // Name lookup ignores case and matches both the short name and the display name;
            // aliases match only when the second argument is true.
            Assert.Equal(DrugEnum.SodiumBicarbonate, catalogue.getDrugFromDrugName("nahco3", false).getId());
            Assert.Equal(DrugEnum.SodiumBicarbonate, catalogue.getDrugFromDrugName("SODIUM BICARBONATE", false).getId());
            Assert.Equal(DrugEnum.Adrenaline, catalogue.getDrugFromDrugName("epinephrine", true).getId());
            Assert.Null(catalogue.getDrugFromDrugName("epinephrine", false));

            // Lookup by enum name is case-sensitive and skips drugs outside the edition.
            Assert.Equal(DrugEnum.Heparin, catalogue.getDrugFromDrugEnumString("Heparin").getId());
            Assert.Null(catalogue.getDrugFromDrugEnumString("heparin"));
            Assert.Null(catalogue.getDrugFromDrugEnumString("Ketamine"));

            // An RFID code finds both the drug and the concentration; a code with no match gives
            // null for both.
            Assert.Equal(DrugEnum.Lidocaine, catalogue.getDrugFromRF_ID("L600").getId());
            Assert.Equal(100, catalogue.getConcectrationFromRF_ID("F300").getDefaultDose());
            Assert.Null(catalogue.getDrugFromRF_ID("K500"));
            Assert.Null(catalogue.getConcectrationFromRF_ID("K500"));
        }

        [Fact]
        public void FixedDoseSyringeGetsItsMaximumAsASecondConcentration()
        {
            Drug adrenaline = catalogue.getDrugFromDrugEnum(DrugEnum.Adrenaline);
            // The route list starts with Drug.AnyRoute and then names the picture route once per
            // concentration, while the picture list holds it only once.
            Assert.Equal(new[] { Drug.AnyRoute, AdminTypeEnum.IntraVenouslyPicture, AdminTypeEnum.IntraVenouslyPicture }, adrenaline.getAdminRoutes());
            Assert.Equal(new[] { FocusPictureTypeEnum.IntraVenouslyPicture }, adrenaline.getRoutePictures());
            // The second concentration takes the maximum of 3 as its default; the shipped entry
            // still has 1 afterwards, so building it left the shared entry unchanged.
            Assert.Equal(new double[] { 1, 3 }, adrenaline.getConcentrations().Select(c => c.getDefaultDose()));
            Assert.Equal(1, DrugListManager.findDrugAdminInfo(DrugListManager.getDefaultAdminList(), DrugEnum.Adrenaline, AdminTypeEnum.IntraVenouslyPicture).defaultValue.value);

            Drug fentanyl = catalogue.getDrugFromDrugEnum(DrugEnum.Fentanyl);
            // Fentanyl gets no second concentration, and its default picture is the direct venous
            // one.
            Assert.Single(fentanyl.getConcentrations());
            Assert.Equal(FocusPictureTypeEnum.DirectVenousPicture, fentanyl.getDefaultRoutePicture());
        }

        [Fact]
        public void AliasAndDrugNamePackAndUnpack()
        {
            // Packing title-cases the alias, turns its square brackets into round ones and appends
            // the drug name in brackets; unpacking splits that back, and a plain name gives an
            // empty alias.
            string packed = Drug.PackAliasAndDrugName("Adrenaline", "HEART music [old]");
            Assert.Equal("Heart Music (Old) [Adrenaline]", packed);
            Drug.UnpackAliasAndDrugName(packed, out string drugName, out string aliasName);
            Assert.Equal("Adrenaline", drugName);
            Assert.Equal("Heart Music (Old)", aliasName);

            Drug.UnpackAliasAndDrugName("Heparin", out drugName, out aliasName);
            Assert.Equal("Heparin", drugName);
            Assert.Equal("", aliasName);
        }

        [Fact]
        public void FixedDoseCountsWholeSyringes()
        {
            // With a fixed dose the amount counts whole syringes: dose and amount are equal at
            // every value, both steps are 1, there are no decimals and the amount unit is empty.
            Concentration conc = fresh(DrugEnum.Adrenaline, AdminTypeEnum.IntraVenouslyPicture);
            Assert.Equal(3, conc.getMaxDose());
            Assert.Equal(3, conc.getMaxAmount());
            Assert.True(conc.getHasFixedDose());
            Assert.Equal(1, conc.getDefaultDose());
            Assert.Equal(1, conc.getDefaultAmount());
            Assert.Equal(2, conc.getDoseFromAmount(2));
            Assert.Equal(3, conc.getAmountFromDose(3));
            Assert.Equal(1, conc.getDoseIncrement());
            Assert.Equal(1, conc.getAmountIncrement());
            Assert.Equal(0, conc.getDoseDecimals());
            Assert.Equal("mg", conc.getDoseUnitName());
            Assert.Equal("", conc.getAmountUnit());
            Assert.False(conc.amountIsVolume());
            Assert.Equal("1 mg", conc.ToString());
            // A zero default still prints with its unit.
            Assert.Equal("0 mg", freshWithNoDefault(DrugEnum.Adrenaline, AdminTypeEnum.IntraVenouslyPicture).ToString());
        }

        [Fact]
        public void ConcentrationTurnsDosesIntoVolumes()
        {
            // Fentanyl here is 50 mcg/mL: 100 mcg gives 2 mL, 200 mcg gives 4 mL, 3 mL gives 150
            // mcg, and a 10 mcg step is 0.2 mL.
            Concentration conc = fresh(DrugEnum.Fentanyl, AdminTypeEnum.AdministerationVenousInjection);
            Assert.Equal(200, conc.getMaxDose());
            Assert.Equal(4, conc.getMaxAmount(), 12);
            Assert.False(conc.getHasFixedDose());
            Assert.Equal(100, conc.getDefaultDose());
            Assert.Equal(2, conc.getDefaultAmount(), 12);
            Assert.Equal(150, conc.getDoseFromAmount(3), 12);
            Assert.Equal(1, conc.getAmountFromDose(50), 12);
            Assert.Equal(10, conc.getDoseIncrement(), 12);
            Assert.Equal(0.2, conc.getAmountIncrement(), 12);
            Assert.Equal(0, conc.getDoseDecimals());
            Assert.Equal(1, conc.getAmountDecimals());
            Assert.Equal("mcg", conc.getDoseUnitName());
            Assert.Equal("mL", conc.getAmountUnit());
            Assert.Equal("mcg/mL", conc.getConcentrationUnitName());
            Assert.Equal("mcg", conc.getConcentrationUnitDividend());
            Assert.Equal("mL", conc.getConcentrationUnitDivisor());
            Assert.True(conc.amountIsVolume());
            Assert.True(conc.doseIsWeight());
            // Both menus are UnitMap's WEIGHT menus.
            Assert.Equal(UnitMap.Instance.getDrugUnitEnumeration(AdminUnitTypeEnum.WEIGHT), conc.getDrugUnits());
            Assert.Equal(UnitMap.Instance.getDrugConcentrationUnitEnumeration(AdminUnitTypeEnum.WEIGHT), conc.getConcentrationUnits());

            // 6 mL/hr times 50 mcg/mL is 300 mcg/hr, and converting back gives 6 mL/hr again.
            UnitValue weightRate = conc.GetWeightRateFromVolRate(new UnitValue(6, Unit.ml.div(Unit.hr)));
            Assert.Equal("300 mcg/hr", weightRate.toString());
            Assert.Equal("6 mL/hr", conc.GetVolRateFromWeightRate(weightRate).toString());
        }

        [Fact]
        public void RatePerKgIsMatchedToTheConcentrationUnit()
        {
            // The default of 0.005 mg/kg/min against 0.003125 mL/kg/min implies 1.6 mg/mL.
            Concentration conc = fresh(DrugEnum.Dopamine, AdminTypeEnum.AdministerationVenousInfusion);
            Assert.Equal("min", conc.getRateTimeUnitName());
            Assert.Equal("mg/kg/min", conc.getRateUnit().toString());
            Assert.Equal(0.005, conc.getDefaultDose(), 12);
            Assert.Equal(0.02, conc.getMaxDose(), 12);
            Assert.Equal(0.003125, conc.getDefaultAmount(), 12);
            Assert.Equal("mL/kg/min", conc.getAmountUnit());
            Assert.Equal("mg/kg", conc.getCapTotalUnitName());

            // Switching to mcg/kg/min scales the default by 1000, from 0.005 to 5.
            conc.convertToUnit(Unit.ug.div(Unit.kgPt).div(Unit.minute));
            Assert.Equal(5, conc.getDefaultDose(), 12);

            Concentration noDefault = freshWithNoDefault(DrugEnum.Dopamine, AdminTypeEnum.AdministerationVenousInfusion);
            Assert.Equal(0, noDefault.getDefaultDose());
            // With a zero default the dose shows 3 decimals.
            Assert.Equal(3, noDefault.getDoseDecimals());
        }

        [Fact]
        public void PerKgConcentrationAndVolumeDefaults()
        {
            // Rocuronium is 15 mg/mL, with a default amount of 3 mL.
            Concentration perKg = fresh(DrugEnum.Rocuronium, AdminTypeEnum.AdministerationVenousInjection);
            Assert.Equal(15, perKg.getValue(), 12);
            Assert.Equal("mg/mL", perKg.getConcentrationUnitName());
            Assert.Equal(3, perKg.getDefaultAmount(), 12);

            // Lidocaine gives 10 of dose per mL: 50 becomes 5, 100 becomes 10, and a step of 10
            // becomes 1.
            Concentration volume = fresh(DrugEnum.Lidocaine, AdminTypeEnum.AdministerationVenousInjection);
            Assert.Equal(50, volume.getDefaultDose(), 12);
            Assert.Equal(100, volume.getMaxDose(), 12);
            Assert.False(volume.doseIsVolume());
            Assert.Equal(5, volume.getDefaultAmount(), 12);
            Assert.Equal(10, volume.getDoseIncrement(), 12);
            Assert.Equal(1, volume.getAmountIncrement(), 12);
        }

        [Fact]
        public void DosesNormalizeThroughTheDrugsAdminInfo()
        {
            Concentration bicarbonate = fresh(DrugEnum.SodiumBicarbonate, AdminTypeEnum.AdministerationVenousInfusion);
            // 2 mmol times 84 g/mol is 168 mg, that is 0.168 g; a gram unit skips the molar mass,
            // so 500 mg simply becomes 0.5 g, and denormalizeUnit reverses both.
            Assert.Equal(0.168, bicarbonate.normalizeUnit(new UnitValue(2, Unit.mmol)).value, 12);
            Assert.Equal("0.5 g", bicarbonate.normalizeUnit(new UnitValue(500, Unit.mg)).toString());
            Assert.Equal(2, bicarbonate.denormalizeUnit(0.168, Unit.mmol).value, 12);
            Assert.Equal(500, bicarbonate.denormalizeUnit(0.5, Unit.mg).value, 12);

            // 3.6 mg/kg/hr is 0.0036 g per kg over 3600 s, which is 1e-6 g/kg/s; back in
            // mcg/kg/min that is 1 mcg/kg/s times 60, so 60.
            Assert.Equal(1e-6, bicarbonate.convertToGramPerKgPerSecond(new UnitValue(3.6, Unit.mg.div(Unit.kgPt).div(Unit.hr))).value, 15);
            Assert.Equal(60, bicarbonate.convertFromGramPerKgPerSecond(1e-6, Unit.ug.div(Unit.kgPt).div(Unit.minute)).value, 9);
            // 1 mmol/kg/hr is 0.084 g per kg per hour, divided by 3600 for seconds, and converting
            // back gives 1 again.
            Unit mmolPerKgPerHour = Unit.mmol.div(Unit.kgPt).div(Unit.hr);
            double gramPerKgPerSecond = bicarbonate.convertToGramPerKgPerSecond(new UnitValue(1, mmolPerKgPerHour)).value;
            Assert.Equal(0.084 / 3600, gramPerKgPerSecond, 15);
            Assert.Equal(1, bicarbonate.convertFromGramPerKgPerSecond(gramPerKgPerSecond, mmolPerKgPerHour).value, 9);
        }
    }
}
