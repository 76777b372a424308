/*
 * Pairs a double with a Unit and provides arithmetic, conversion and display for that pair. Most
 * operations return a new UnitValue; only convertTo changes the instance in place. Multiplication
 * reduces its result through Unit.getReduced, and conversion scales by the ratio of ISO factors
 * from Unit.getAsIsoUnit. Normalization steps the unit's prefix with Unit.refactor until the
 * number fits the requested digits.
 */
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;
using UtilLib;
using System.Globalization;

namespace DrugLib {
    // UnitValue = double value + Unit
    // 
    public class UnitValue {
        public double value;
        public Unit unit;

        public UnitValue() {
            value = 0;
            unit = new Unit(); // unit is initialized to empty unit
        }

        // copy constructor / deep copy
        public UnitValue(UnitValue u) {
            value = u.value;
            unit = new Unit(u.unit);
        }

        public UnitValue(double value_, Unit unit_) {
            value = value_;
            unit = new Unit(unit_);
        }

        /// <summary>
        /// This overloads Equals rather than overriding it, so object.Equals, collections and == do
        /// not use it. It requires exactly equal doubles and isSame units, so compatible but
        /// different units such as mg/mL and g/L compare unequal.
        /// </summary>
        public bool Equals(UnitValue uv) {
            bool ret = false;

            ret = value == uv.value;
            ret = ret && unit.isSame(uv.unit);

            return ret;
        }

        /// <summary>
        /// If either side has an invalid unit, the assertion trips and the other operand is
        /// returned unchanged. Otherwise the product is reduced, and the factor from
        /// Unit.getReduced scales the value; for example, g times the inverse of mg carries a
        /// factor of 1000.
        /// </summary>
        public UnitValue mul(UnitValue u) {
            if (!u.unit.isValid()) {
                Custom_Assert.ASSERT(false);
                return this;
            }
            if (!unit.isValid()) {
                Custom_Assert.ASSERT(false);
                return u;
            }
            return new UnitValue(this.value * u.value, unit.mul(u.unit)).getReduced();
        }

        public UnitValue div(UnitValue u) {
            return mul(u.inverted());
        }

        /// <summary>
        /// A zero value asserts and yields a default UnitValue (value 0, empty unit), and div
        /// inherits this behaviour when dividing by zero.
        /// </summary>
        public UnitValue inverted() {
            if (value == 0) {
                Custom_Assert.ASSERT(false);
                return new UnitValue();
            }
            if (!unit.isValid()) {
                Custom_Assert.ASSERT(false);
                return this;
            }
            return new UnitValue(1.0 / value, unit.inverted());
        }

        // return UnitValue with ISO as unit in atomic units
        public UnitValue getAsIsoValue() {
            Pair<double, Unit> p = unit.getAsIsoUnit();
            return new UnitValue(value * p.First, p.Second);
        }

        public UnitValue getReduced() {
            Pair<double, Unit> p = unit.getReduced();
            return new UnitValue(value * p.First, p.Second);
        }

        /// <summary>
        /// Only the ratio of the two ISO factors matters, so 500 mg converted to g gives 0.5.
        /// </summary>
        public double getConvertedValue(Unit newUnit) {
            Custom_Assert.ASSERT(newUnit.compatibleWith(unit));

            double factorFrom = unit.getAsIsoUnit().First;
            double factorTo = newUnit.getAsIsoUnit().First;

            return value * factorFrom / factorTo;
        }

        /// <summary>
        /// Stores newUnit itself, whereas the constructors pass units through new Unit(...).
        /// </summary>
        public void convertTo(Unit newUnit) {
            value = getConvertedValue(newUnit);
            unit = newUnit;
        }

        public UnitValue getConvertedTo(Unit newUnit) {
            return new UnitValue(getConvertedValue(newUnit), newUnit);
        }

        /// <summary>
        /// A negative displayDecimals uses default invariant formatting, while 2 uses F2, so 0.5
        /// prints as 0.50. The unit is appended only when its text is non-empty, and any exception
        /// yields an empty string.
        /// </summary>
        public string toString(int displayDecimals = -1) {
            string retString = "";

            try {
                if(displayDecimals >= 0) {
                    retString = value.ToString(string.Format("F{0}", displayDecimals), CultureInfo.InvariantCulture);
                }
                else {
                    retString = value.ToString(CultureInfo.InvariantCulture);
                }                
                string unitString = unit.toString();
                if (string.IsNullOrEmpty(unitString)) {
                    return retString;
                }
                else {
                    return retString + " " + unitString;
                }
            }
            catch {
            }
            return string.Empty;
        }

        public string toNormalizedString(int significantDigits = 4) {
            Custom_Assert.ASSERT(significantDigits >= 0);

            UnitValue normalized = toNormalized(significantDigits);
            string valStr = Util.normalizedString(normalized.value, significantDigits);

            string retString = normalized.unit.toString();
            if (string.IsNullOrEmpty(retString)) {
                return valStr;
            }
            else {
                return string.Format("{0} {1}", valStr, retString);
            }
        }

        /// <summary>
        /// The 0.0 in the starting pair is read only after refactor replaces it. The first loop
        /// steps with refactor(-1) while the first-digit position is below -1, and the second steps
        /// with refactor(1) while it exceeds significantDigits. Each step multiplies the value by
        /// the returned factor, and a factor of exactly 1.0 stops the loop. The tester expects
        /// 25000 mg to become 25 g.
        /// </summary>
        public UnitValue toNormalized(int significantDigits = 4) {
            Custom_Assert.ASSERT(significantDigits >= 0);

            double dbl = value;
            Pair<double, Unit> factorUnitPair = new Pair<double, Unit>(0.0, unit);

            int factor10Exp;

            factor10Exp = Util.firstDigitPos(dbl);
            // check to see if we need to go backward : 0.0001234
            if (factor10Exp < -1) {
                do {
                    factorUnitPair = factorUnitPair.Second.refactor(-1);
                    if (factorUnitPair.First == 1.0) { // no more prefixes available
                        break;
                    }
                    dbl *= factorUnitPair.First;
                    factor10Exp = Util.firstDigitPos(dbl);
                } while (factor10Exp < -1);
            }
            while (factor10Exp > significantDigits) {
                factorUnitPair = factorUnitPair.Second.refactor(1);
                if (factorUnitPair.First == 1.0) { // no more prefixes available
                    break;
                }
                dbl *= factorUnitPair.First;
                factor10Exp = Util.firstDigitPos(dbl);
            }
            return new UnitValue(dbl, factorUnitPair.Second);
        }
    }
}
