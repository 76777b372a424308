using UtilLib;

namespace DrugLib {
    public class UnitTester {
        public UnitTester() {
        }
        /// <summary>
        /// Objects are compared by reference, so equal boxed numbers are still reported.
        /// </summary>
        private void TEST_EQUAL(object a, object b) {
            if(a != b) {
                LogStream.Log(string.Format("{0} != {1} : {2} != {3}", a.ToString(), b.ToString(), a, b));
            }
        }
        public void testUnitLibrary() {
        }
    }
}
