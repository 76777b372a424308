/*
 * Tests unit algebra and comparison, values with units, normalized printing, temperature scales,
 * location flags, the unit name map and the library's own self check. Two tests wrap their calls
 * in LogCapture so that they can assert on trace output.
 */
using Xunit;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib.Tests
{
    public class UnitTests
    {
        [Fact]
        public void UnitAlgebraBuildsComparesAndPrintsUnits()
        {
            Unit mgPerMl = Unit.mg.div(Unit.ml);
            Assert.Equal("mg/mL", mgPerMl.toString());
            Assert.Equal("mL/mg", mgPerMl.inverted().toString());
            Assert.Equal("mg/kg", Unit.mg.div(Unit.kgPt).toString());
            // mg/mL is compatible with g/L because both are weight over volume, yet not the same,
            // since isSame also compares the prefixes.
            Assert.True(mgPerMl.compatibleWith(Unit.g.div(Unit.l)));
            Assert.False(mgPerMl.isSame(Unit.g.div(Unit.l)));
            Assert.True(mgPerMl.isSame(Unit.ml.inverted().mul(Unit.mg)));
            Assert.False(Unit.mg.compatibleWith(Unit.ml));

            // Both prefixes are milli, so moving to grams per litre leaves the factor at 1.0
            // (0.001 g over 0.001 L).
            var iso = mgPerMl.getAsIsoUnit();
            Assert.Equal(1.0, iso.First, 12);
            Assert.Equal("g/L", iso.Second.toString());
            Assert.Equal(1000.0, Unit.g.mul(Unit.mg.inverted()).getReduced().First);

            var refactored = Unit.mg.refactor(1);
            Assert.Equal(0.001, refactored.First, 12);
            Assert.Equal("g", refactored.Second.toString());

            Assert.True(Unit.ml.div(Unit.hr).unitIsRate());
            Assert.True(Unit.ml.unitIsVolume());
            Assert.True(Unit.mmol.unitIsMol());
            Assert.True(Unit.mg.div(Unit.kgPt).unitIsPrPt());
            Assert.True(Unit.ug.unitIsWeight());
            Assert.True(Unit.u.unitIsUnit());
            Assert.True(Unit.iu.unitIsIU());
            Assert.False(Unit.mg.unitIsRate());
            // The factor is the number of seconds in the rate's time unit: 3600 per hour, 60 per
            // minute, and 0 for a unit with no time part.
            Assert.Equal(3600, Unit.ml.div(Unit.hr).getRateSecondsFactor());
            Assert.Equal(60, Unit.mg.div(Unit.minute).getRateSecondsFactor());
            Assert.Equal(0, Unit.mg.getRateSecondsFactor());
        }

        [Fact]
        public void ReducingLeavesTheUnitAsItIs()
        {
            // mg/mL times mL is the same as mg, yet all three elements stay in the list, so isSame
            // does not need them reduced.
            Unit unit = Unit.mg.div(Unit.ml).mul(Unit.ml);
            Assert.True(unit.isSame(Unit.mg));
            Assert.True(unit.isSame(Unit.mg));
            Assert.Equal(3, unit.getElementList().Count);
        }

        [Fact]
        public void CompatibilityFollowsTheUnitFamilies()
        {
            // Compatibility crosses prefixes and systems within one family, as inches with
            // kilometres, but kgPt is kept apart from kg.
            Assert.True(Unit.ml.div(Unit.minute).compatibleWith(Unit.l.div(Unit.hr)));
            Assert.True(Unit.inch.compatibleWith(Unit.km));
            Assert.True(Unit.mius.compatibleWith(Unit.cm));
            Assert.False(Unit.kgPt.compatibleWith(Unit.kg));
            Assert.False(Unit.mg.div(Unit.ml).compatibleWith(Unit.mg.div(Unit.kgPt)));
        }

        [Fact]
        public void UnitValuesCalculateConvertAndPrint()
        {
            // 2 mg/mL times 3 mL: the values multiply to 6 and the mL parts cancel, leaving mg;
            // toString(2) prints two decimals.
            UnitValue dose = new UnitValue(2, Unit.mg.div(Unit.ml)).mul(new UnitValue(3, Unit.ml));
            Assert.Equal(6, dose.value, 12);
            Assert.Equal("6.00 mg", dose.toString(2));
            Assert.Equal("3 mL", new UnitValue(6, Unit.mg).div(new UnitValue(2, Unit.mg.div(Unit.ml))).toString());
            Assert.Equal(0.5, new UnitValue(500, Unit.mg).getConvertedValue(Unit.g), 12);

            UnitValue converted = new UnitValue(500, Unit.mg);
            // convertTo changes the value in place; Equals needs both number and unit to match, so
            // 0.5 g is not 500 mg.
            converted.convertTo(Unit.g);
            Assert.True(converted.Equals(new UnitValue(0.5, Unit.g)));
            Assert.False(converted.Equals(new UnitValue(500, Unit.mg)));
            Assert.Equal("0.5 g", new UnitValue(500, Unit.mg).getAsIsoValue().toString());

            // Normalizing moves to another prefix: 25000 mg becomes 25 g and 0.0001234 g becomes
            // 0.1234 mg; an empty unit prints the bare number.
            Assert.Equal("25 g", new UnitValue(25000, Unit.mg).toNormalizedString());
            Assert.Equal("0.1234 mg", new UnitValue(0.0001234, Unit.g).toNormalizedString());
            Assert.Equal("12", new UnitValue(12, new Unit()).toNormalizedString());
        }

        [Fact]
        public void NormalizingPastTheLastPrefixKeepsIt()
        {
            // 1e-13 g is 0.0001 ng; ng is the smallest prefix reached, so the number stays small
            // rather than the prefix changing. Likewise 5e13 g stops at Gg as 50000.
            Assert.Equal("0.0001 ng", new UnitValue(1e-13, Unit.g).toNormalizedString());
            Assert.Equal("50000 Gg", new UnitValue(5e13, Unit.g).toNormalizedString());
            Assert.Equal("5 hr", new UnitValue(5, Unit.hr).toNormalizedString());
        }

        [Fact]
        public void InvertingZeroGivesTheEmptyValue()
        {
            using (var log = new LogCapture())
            {
                // Zero has no inverse, so the result is 0 with an empty unit, and exactly one
                // trace line is written.
                UnitValue inverted = new UnitValue(0, Unit.mg).inverted();
                Assert.Equal(0, inverted.value);
                Assert.Equal("", inverted.unit.toString());
                Assert.Single(log.Lines);
            }
        }

        [Fact]
        public void TemperaturesConvertBetweenScales()
        {
            TemperatureUnit body = new TemperatureUnit(37, TemperatureTypeEnum.CELSIUS);
            // 37 °C is 37 × 9/5 + 32 = 98.6 °F and 37 + 273.15 = 310.15 K; the last argument is
            // the number of decimal places compared.
            Assert.Equal(98.6, body.getValue(TemperatureTypeEnum.FAHRENHEIT), 10);
            Assert.Equal(310.15, body.getValue(TemperatureTypeEnum.KELVIN), 10);
            Assert.Equal(37, body.getValue(TemperatureTypeEnum.CELSIUS));
            Assert.Equal(273.15, new TemperatureUnit(32, TemperatureTypeEnum.FAHRENHEIT).getValue(TemperatureTypeEnum.KELVIN), 10);
            Assert.Equal(37, new TemperatureUnit(310.15, TemperatureTypeEnum.KELVIN).getValue(TemperatureTypeEnum.CELSIUS), 10);
            Assert.Equal(98.6, new TemperatureUnit(310.15, TemperatureTypeEnum.KELVIN).getValue(TemperatureTypeEnum.FAHRENHEIT), 10);
            Assert.Equal(0, new TemperatureUnit(32, TemperatureTypeEnum.FAHRENHEIT).getValue(TemperatureTypeEnum.CELSIUS), 10);

            Assert.True(body.Equals(new TemperatureUnit(body)));
            // Equals compares the stored number and scale, so 0 °C and 273.15 K differ even though
            // they are the same temperature.
            Assert.False(new TemperatureUnit(0, TemperatureTypeEnum.CELSIUS).Equals(new TemperatureUnit(273.15, TemperatureTypeEnum.KELVIN)));
        }

        [Fact]
        public void DrugLocationsAreUsedWhereAllTheirFlagsAreSet()
        {
            // usedAt holds when every flag of the argument is also set here: 0b100 and 0b101 lie
            // within 0b101, but 0b110 sets 0b010, which is not.
            DrugLocation both = new DrugLocation((DrugLocationEnum)0b101);
            Assert.True(both.usedAt(new DrugLocation((DrugLocationEnum)0b100)));
            Assert.True(both.usedAt(new DrugLocation((DrugLocationEnum)0b101)));
            Assert.False(both.usedAt(new DrugLocation((DrugLocationEnum)0b110)));
            Assert.True(both.Equals(new DrugLocation(both)));
            Assert.False(both.Equals(new DrugLocation((DrugLocationEnum)0b100)));
        }

        [Fact]
        public void UnitMapOffersMenusAndFindsUnitsByName()
        {
            Assert.Equal(new[] { "g", "mg", "mcg", "mol", "mmol", "L", "mL", "mcL", "g/kg", "mg/kg", "mcg/kg", "mol/kg", "mmol/kg" },
                UnitMap.Instance.getDrugUnitEnumeration(AdminUnitTypeEnum.WEIGHT));
            Assert.Equal(new[] { "%" }, UnitMap.Instance.getDrugUnitEnumeration(AdminUnitTypeEnum.INFUSION));
            Assert.Equal(new[] { "IU/mL", "IU/kg/mL" }, UnitMap.Instance.getDrugConcentrationUnitEnumeration(AdminUnitTypeEnum.IU));
            // INFUSION offers only % and has no concentration menu, so the call returns null.
            Assert.Null(UnitMap.Instance.getDrugConcentrationUnitEnumeration(AdminUnitTypeEnum.INFUSION));
            Assert.Equal(new[] { "g/L", "mg/mL", "mcg/mL" }, UnitMap.Instance.getDrugConcentrationUnitEnumeration(AdminUnitTypeEnum.tiva_epi2));

            Assert.True(UnitMap.Instance.getUnitFromString("mg/kg").isSame(Unit.mg.div(Unit.kgPt)));
            Assert.True(UnitMap.Instance.getUnitFromString("mcg/kg/min").isSame(Unit.ug.div(Unit.kgPt).div(Unit.minute)));
            Assert.Null(UnitMap.Instance.getUnitFromString("furlong"));
        }

        [Fact]
        public void UnitLibrarySelfCheckLogsNothing()
        {
            using (var log = new LogCapture())
            {
                // Any trace output from the self check fails the test; it must write nothing.
                new UnitTester().testUnitLibrary();
                Assert.Empty(log.Lines);
            }
        }
    }
}
