/*
 * Represents a compound measurement unit as a list of UnitElements, each a unit type with a prefix
 * and a signed exponent; mg/mL is gram^1 and liter^-1, both with the milli prefix. mul, div and
 * inverted build new units from element lists. getAsIsoUnit and getReduced convert elements to
 * plain-prefix base types and merge elements of one dimension, returning the factor a value must
 * be multiplied by. compatibleWith and isSame compare units through those conversions, and the
 * unitIs predicates test the ISO form for one element. Several operations put the very same
 * UnitElement objects into their result, so an element changed through one unit can change
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilLib;
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib {
    /// <summary>
    /// Unit class.
    /// A number of UnitElements.
    /// A valid unit is a sequence of 0 or more valid UnitElements, 
    /// 
    /// </summary>
    public class Unit {
        
        /// <summary>
        /// Element order is kept as built, and positive and negative exponents may be mixed in any
        /// order; an element with exponent 0 counts as invalid.
        /// </summary>
        public List<UnitElement> unit;

        public Unit() {
            unit = new List<UnitElement>();
        }

        // create unit from list of unit elements
        public Unit(Unit u) {
            unit = new List<UnitElement>();
            foreach (UnitElement ue in u.unit) {
                unit.Add(new UnitElement(ue.unitType, ue.prefix, ue.exponent)); // note: this actually copies
            }
            
        }

        // single element constructor
        public Unit(UnitElement ue) {
            unit = new List<UnitElement>();
            // An element with exponent 0 is not added, so the unit is then empty.
            if (ue.isValid()) {
                unit.Add(new UnitElement(ue.unitType, ue.prefix, ue.exponent));
            }
        }

        /// <summary>
        /// This unit's elements are copied, but u's elements are added as the same objects. Nothing
        /// is merged, so g·g stays two elements until getAsIsoUnit or getReduced combines them.
        /// </summary>
        public Unit mul(Unit u) {
            Unit ret = new Unit(this);
            foreach(UnitElement ue2 in u.unit) {
                ret.unit.Add(ue2);
            }
            return ret;
        }

        public Unit div(Unit u) {
            return mul(u.inverted());
        }

        /// <summary>
        /// Each element is copied with its exponent negated, so mL·min^-1 becomes mL^-1·min^1.
        /// </summary>
        public Unit inverted() {
            Unit ret = new Unit();
            foreach (UnitElement ue in unit) {
                ret.unit.Add(ue.inverted());
            }
            return ret;
        }

        // returns Iso unit and factor
        public Pair<double, Unit> getAsIsoUnit() {
            // The factor is the product of each element's ISO factor; for mg·min^-1 it is 0.001 ×
            // (1/60), and the elements become g^1 and s^-1.
            double factor = 1.0;
            List<UnitElement> isolist = new List<UnitElement>();

            foreach(UnitElement ue in unit) {
                Pair<double, UnitElement> p;
                p = ue.getAsIsoElement();
                Custom_Assert.ASSERT(p.Second.isValid());
                Custom_Assert.ASSERT(p.Second.prefix == UnitPrefixEnum.PLAIN);
                factor *= p.First;
                isolist.Add(p.Second);
            }

            // now we have all the individual elements as iso elements
            // time to reduce it. Iso factors are 1.0 and has been stripped away

            Unit isoUnit = new Unit();
            List<UnitElement> newlist = new List<UnitElement>();
            int nElements = isolist.Count;

            // Elements are matched by reference, because UnitElement does not override Equals;
            // this works since each element in isolist is a fresh object from getAsIsoElement.
            List<UnitElement> used = new List<UnitElement>();

            for(int i=0; i<nElements; i++) {
                if(!used.Contains(isolist[i])) {
                    used.Add(isolist[i]);
                    UnitElement e = isolist[i];
                    // Adds the exponents of every later element of the same type into e, which is
                    // isolist[i] itself changed in place. For example, s^-1 from min and s^1 from
                    // s sum to 0, and the type is dropped.
                    for(int j=i; j<nElements; j++) {
                        if(!used.Contains(isolist[j])) {
                            if(isolist[i].unitType == isolist[j].unitType) {
                                e.exponent += isolist[j].exponent;
                                used.Add(isolist[j]);
                            }
                        }
                    }
                    if(e.exponent != 0) {
                        isoUnit.unit.Add(e);
                    }
                }
            }

            return new Pair<double,Unit>(factor, isoUnit);
        }

        // rearranges the elements of the units in a standard way
        // also returns factor
        // m2/m1 -> kg/1
        public Pair<double, Unit> getReduced() {
            // For each element, every later compatible element is converted to ISO form and
            // erased, and the first element is converted too. One plain-prefix element with the
            // summed exponent is kept if that sum is not 0. An element with no compatible partner
            // is kept unchanged, prefix included. For mg·g^-1, g^-1 gives factor 1 and exponent
            // -1, mg gives 0.001 and +1, and the sum is 0, so the result is factor 0.001 with no
            // elements.
            double factor = 1.0;
            Unit retUnit = new Unit();
            // Works on a copy of the unit list, so erasing merged elements leaves this unit as it is.
            List<UnitElement> lue = new List<UnitElement>(unit);

            int nElements = lue.Count;
            if (nElements > 0) {
                for(int i=0; i<nElements-1; i++) {
                    bool found = false;
                    int n = 0;
                    if (lue[i].exponent != 0) {
                        for(int j=i+1; j<nElements; j++) {
                            if(lue[i].compatibleWith(lue[j])) {
                                found = true;
                                Pair<double, UnitElement> p;
                                p = lue[j].getAsIsoElement();
                                Custom_Assert.ASSERT(p.Second.isValid());
                                Custom_Assert.ASSERT(p.Second.prefix == UnitPrefixEnum.PLAIN);
                                factor *= p.First;
                                n += p.Second.exponent;
                                // An element built from null has exponent 0. That makes it
                                // invalid, so later compatibleWith checks skip it, and the
                                // exponent test below leaves it out.
                                lue[j] = new UnitElement(null); // erase this UnitElement
                            }
                        }

                        if (found) { // create new uniform UnitElement
                            Pair<double, UnitElement> p2;
                            p2 = lue[i].getAsIsoElement();
                            n += p2.Second.exponent;
                            factor *= p2.First;
                            if (n != 0) {
                                retUnit.unit.Add(new UnitElement(p2.Second.unitType, UnitPrefixEnum.PLAIN, n));
                            }
                        }
                        else {
                            retUnit.unit.Add(lue[i]);
                        }
                    }
                }

                // The last element is never the outer element of the loop. By now it has either
                // been erased, with exponent 0, or was compatible with nothing earlier and is kept
                // as it is.
                if (lue[nElements-1].exponent != 0) {
                    retUnit.unit.Add(lue[nElements - 1]);
                }
            }

            return new Pair<double, Unit>(factor, retUnit);

        }

        // refactor using prefix change
        public Pair<double, Unit> refactor(int change) {
            // Changes the prefix of the first element with a positive exponent, in a copy, and
            // returns the factor from UnitElement.refactor. A unit with no positive exponent comes
            // back as this same instance with factor 1.
            int nElements = unit.Count;
            for(int i=0; i<nElements; i++) {
                if (unit[i].exponent > 0) {
                    Unit nu = new Unit(this);
                    Pair<double, UnitElement> p;
                    p = unit[i].refactor(change);
                    nu.unit[i] = p.Second;
                    return new Pair<double,Unit>(p.First, nu);
                }
            }
            return new Pair<double,Unit>(1, this);
        }

        // create unit of all positive exponents (the dividend)
        public Unit dividend() {
            // The result holds all positive elements, followed by all non-positive elements except
            // the last one, in list order; for mg·mL^-1·min^-1 that is mg·mL^-1. The counter
            // starts at the number of non-positive elements and reaches 0 at the last of them,
            // which is skipped.
            Unit dividend = new Unit();
            foreach (UnitElement u in unit) {
                if(u.exponent > 0) {
                    dividend.unit.Add(u);
                }
            }
            // return the set of all negative exponents 
            int nFirstPositive = unit.Count - dividend.unit.Count;
            foreach(UnitElement u in unit) {
                if(u.exponent <= 0) {
                    nFirstPositive--;
                    if(nFirstPositive > 0) { // cheat by quitting from loop
                        dividend.unit.Add(u); 
                    }
                }
            }
            return dividend;
        }

        // create unit of all negative exponents (the divisor)
        public Unit divisor() {
            // The result holds one element: a copy of the last non-positive element with its
            // exponent set to 1; for mg·mL^-1·min^-1 that is min^1. Together with dividend, this
            // splits the last divisor off. A unit with no non-positive element gives an empty
            // divisor.
            Unit divisor = new Unit();


            int nFirstNegative = unit.Count;
            foreach (UnitElement u in unit) {
                if (u.exponent > 0) {
                    nFirstNegative--;
                }
            }

            foreach (UnitElement u in unit) {
                if (u.exponent <= 0) {
                    nFirstNegative--;
                    if (nFirstNegative == 0) { // cheat by quitting from loop

                        UnitElement ue = new UnitElement(null);
                        ue.unitType = u.unitType;
                        ue.prefix = u.prefix;
                        ue.exponent = 1;
                        divisor.unit.Add(ue); //prepare for 1/u/u1/u2, but remove jibberish elementents 
                    
                    }
                }
            }
            return divisor;
        }

        /// <summary>
        /// Writes positive elements first, then each non-positive element after its own '/', with
        /// exponents shown without sign, so mL^-1 and min^-1 become two '/' pieces.
        /// </summary>
        public string toString() {
            string unitString = "";

            // first positive exponents individually negative exponents

            foreach(UnitElement u in unit) {
                if(u.exponent > 0) {
                    unitString += u.toString(true);
                }
            }

            // now the negative parts - 

            foreach(UnitElement u in unit) {
                if(u.exponent <= 0) {
                    unitString += '/';
                    unitString += u.toString(true);
                }
            }

            return unitString;
        }

        /// <summary>
        /// Compares only ISO forms, so prefixes and time or length scales do not matter: mg and kg
        /// are compatible, and so are mL·min^-1 and L·hr^-1.
        /// </summary>
        public bool compatibleWith(Unit u) {
            Pair<double, Unit> p1, p2;
            p1 = getAsIsoUnit();
            p2 = u.getAsIsoUnit();
            return p1.Second.isSame(p2.Second);
        }

        /// <summary>
        /// An empty unit is valid.
        /// </summary>
        public bool isValid() {
 
            foreach (UnitElement u in unit) {
                if(!u.isValid()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both units are reduced, their factors compared exactly, and their element lists sorted
        /// with UnitElementCompare so order does not matter; then the elements are compared one by
        /// one. Prefixes count: a lone mg reduces to itself with factor 1, so mg and g are not the
        /// same, though compatibleWith calls them compatible.
        /// </summary>
        public bool isSame(Unit u) {
            bool bFail = false;

            try {
                Pair<double, Unit> p1, p2;
                p1 = getReduced();
                p2 = u.getReduced();
                if(p1.First != p2.First) {
                    bFail = true;
                }
                if(!bFail) {
                    UnitElementCompare uec = new UnitElementCompare();

                    // Sorting changes only the order of the freshly built reduced lists, not this
                    // unit's list.
                    p1.Second.unit.Sort(uec.Compare);
                    p2.Second.unit.Sort(uec.Compare);

                    int n1 = p1.Second.unit.Count;
                    int n2 = p2.Second.unit.Count;
                    if(n1 == n2) {
                        for(int i=0; i<n1; i++) {
                            if(p1.Second.unit[i].prefix != p2.Second.unit[i].prefix ||
                                p1.Second.unit[i].unitType != p2.Second.unit[i].unitType ||
                                p1.Second.unit[i].exponent != p2.Second.unit[i].exponent) {
                                    bFail = true;
                                }
                                if (bFail) {
                                    break;
                                }
                        }
                    }
                    else {
                        bFail = true;
                    }
                }
            }
            catch {
                // Units that cannot be compared are not the same.
                bFail = true;
                LogStream.Log(string.Format("Unable to compare unit {0} with {1}", toString(), u.toString()));
            }

            return !bFail;
        }

        /// <summary>
        /// Tested on the ISO form, where time types merge into seconds, so mg·min^-1 counts as a
        /// rate. Only an exponent of exactly -1 counts, so s^-2 does not.
        /// </summary>
        public bool unitIsRate() {
            return getAsIsoUnit().Second.hasUnitType(UnitEnum.SECOND, -1);
        }

        public bool unitIsVolume() {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.LITER, 1));
        }

        public bool unitIsMol() {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.MOL, 1));
        }

        public bool unitIsPrPt() //pr patient
        {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.VARIABLE, -1));
        }

        public bool unitIsWeight() {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.GRAM, 1));
        }

        public bool unitIsUnit() {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.UNIT, 1));
        }

        public bool unitIsIU() {
            return (getAsIsoUnit().Second.hasUnitType(UnitEnum.INTERNATIONAL_UNIT, 1));
        }
     
        // function used for segmenter and infinus
        public int getRateSecondsFactor() {
            // Reads the raw elements rather than the ISO form, checking seconds, then minutes,
            // then hours; a unit with none of these at exponent -1 gives 0.
            if (hasUnitType(UnitEnum.SECOND, -1)) return 1;
            if (hasUnitType(UnitEnum.MINUTE, -1)) return 60;
            if (hasUnitType(UnitEnum.HOUR, -1)) return 3600;
            return 0;
        }
#region TO BE REMOVED

        public List<UnitElement> getElementList() {
            return unit;
        }

        public void addElement(UnitElement ue) {
            unit.Add(ue);
        }

        /// <summary>
        /// Rebuilds the list in place without any element of the given type, whatever its prefix or
        /// exponent.
        /// </summary>
        public void removeUnitType(UnitEnum type) {
            List<UnitElement> lue = new List<UnitElement>();
            foreach(UnitElement ue in unit) {
                lue.Add(ue);
            }
            unit.Clear();
            foreach (UnitElement ue in lue) {
                if (ue.unitType != type) {
                    unit.Add(ue);
                }
            }
        }
#endregion TO BE REMOVED

        /// <summary>
        /// True when any element matches both the type and the exact exponent.
        /// </summary>
        private bool hasUnitType(UnitEnum unitType, int exponent) {
            bool ret = false;
            foreach (UnitElement u in unit) {
                if (u.unitType == unitType && u.exponent == exponent) {
                    ret = true;
                    break;
                }
            }
            return ret;
        }


        #region KNOWN UNIT STATICS

        // static predefined Units

        static public Unit /* KILO, MILLI, MICRO, ISO, NANO, PICO */
                    ug = new Unit(new UnitElement(UnitEnum.GRAM, UnitPrefixEnum.MICRO, 1)),
                    mg = new Unit(new UnitElement(UnitEnum.GRAM, UnitPrefixEnum.MILLI, 1)),
                    g = new Unit(new UnitElement(UnitEnum.GRAM, UnitPrefixEnum.PLAIN, 1)),
                    kg = new Unit(new UnitElement(UnitEnum.GRAM, UnitPrefixEnum.KILO, 1)),
                    kgPt = new Unit(new UnitElement(UnitEnum.VARIABLE, UnitPrefixEnum.KILO, 1)),
                    l = new Unit(new UnitElement(UnitEnum.LITER, UnitPrefixEnum.PLAIN, 1)),
                    ml = new Unit(new UnitElement(UnitEnum.LITER, UnitPrefixEnum.MILLI, 1)),
                    ul = new Unit(new UnitElement(UnitEnum.LITER, UnitPrefixEnum.MICRO, 1)),
                    iu = new Unit(new UnitElement(UnitEnum.INTERNATIONAL_UNIT, UnitPrefixEnum.PLAIN, 1)),
                    u = new Unit(new UnitElement(UnitEnum.UNIT, UnitPrefixEnum.PLAIN, 1)),
                    procent = new Unit(new UnitElement(UnitEnum.PERCENT, UnitPrefixEnum.PLAIN, 1)),
                    mol = new Unit(new UnitElement(UnitEnum.MOL, UnitPrefixEnum.PLAIN, 1)),
                    mmol = new Unit(new UnitElement(UnitEnum.MOL, UnitPrefixEnum.MILLI, 1)),
                    s = new Unit(new UnitElement(UnitEnum.SECOND, UnitPrefixEnum.PLAIN, 1)),
                    hr = new Unit(new UnitElement(UnitEnum.HOUR, UnitPrefixEnum.PLAIN, 1)),
                    minute = new Unit(new UnitElement(UnitEnum.MINUTE, UnitPrefixEnum.PLAIN, 1)),
                    m = new Unit(new UnitElement(UnitEnum.METER, UnitPrefixEnum.PLAIN, 1)),
                    inch = new Unit(new UnitElement(UnitEnum.INCH, UnitPrefixEnum.PLAIN, 1)),
                    cm = new Unit(new UnitElement(UnitEnum.CM, UnitPrefixEnum.PLAIN, 1)),
                    km = new Unit(new UnitElement(UnitEnum.METER, UnitPrefixEnum.KILO, 1)),
                    mius = new Unit(new UnitElement(UnitEnum.MILE_US, UnitPrefixEnum.PLAIN, 1));
        #endregion KNOWN UNIT STATICS







    }
}
