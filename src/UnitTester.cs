/*
 * Runs a handful of unit library checks and logs each mismatch through LogStream instead of
 * throwing, so one failing check does not stop the later ones.
 */
using UtilLib;

namespace DrugLib {
    public class UnitTester {
        public UnitTester() {
        }
        /// <summary>
        /// Objects are compared with Equals, so equal boxed numbers pass.
        /// </summary>
        private void TEST_EQUAL(object a, object b) {
            if(!object.Equals(a, b)) {
                LogStream.Log(string.Format("{0} != {1} : {2} != {3}", a.ToString(), b.ToString(), a, b));
            }
        }
        public void testUnitLibrary() {
            TEST_EQUAL(new UnitValue(500, Unit.mg).getConvertedValue(Unit.g), 0.5);
            // g times the inverse of mg reduces to a dimensionless pair whose First, the scale
            // factor, is expected to be 1000.0.
            TEST_EQUAL(Unit.g.mul(Unit.mg.inverted()).getReduced().First, 1000.0);
            TEST_EQUAL(Unit.mg.div(Unit.ml).compatibleWith(Unit.g.div(Unit.l)), true);
            TEST_EQUAL(Unit.mg.div(Unit.ml).isSame(Unit.g.div(Unit.l)), false);
            TEST_EQUAL(Unit.mg.div(Unit.ml).toString(), "mg/mL");
            TEST_EQUAL(new UnitValue(25000, Unit.mg).toNormalizedString(), "25 g");
        }
    }
}
