/*
 * Describes one factor of a unit as a prefix, a unit type and an integer exponent, kept in an XML
 * UnitElementType object that the properties read and write directly. getAsIsoElement turns an
 * element into a plain-prefix base type plus the factor for that change. refactor moves the prefix
 * and reports the matching factor, and toString formats the element. UnitElementCompare gives
 * Unit.isSame a fixed sort order. An exponent of 0 marks an element as invalid, which Unit uses
 * both for empty results and for erased entries.
 */
using System;
using System.Collections.Generic;
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;
using UtilLib;

namespace DrugLib
{
    /// <summary>
    /// Orders by the integer values of unit type, then exponent, then prefix, and returns 0 only
    /// when all three match.
    /// </summary>
    class UnitElementCompare : IComparer<UnitElement>
    {
        public int Compare(UnitElement x, UnitElement y)
        {
            int xprefix = (int)x.prefix;
            int xtype = (int)x.unitType;
            int xexp = x.exponent;
            int yprefix = (int)y.prefix;
            int ytype = (int)y.unitType;
            int yexp = y.exponent;
            if (xtype < ytype || (xtype == ytype && (xexp < yexp || (xexp == yexp && xprefix < yprefix))))
                return -1;
            if (xtype == ytype && xexp == yexp && xprefix == yprefix)
                return 0;
            if (ytype < xtype || (ytype == xtype && (yexp < xexp || (yexp == xexp && yprefix < xprefix))))
                return 1;
            return 0;
        }
    }
    
    public class UnitElement
    {
        UnitElementType xmlElement;
        public UnitPrefixEnum prefix { get { return xmlElement.Prefix; } set { xmlElement.Prefix = value; } }
        public UnitEnum unitType { get{ return xmlElement.UnitType; } set{ xmlElement.UnitType = value; } }
        public int exponent { get { return xmlElement.Exponent.IntValue(); } set { xmlElement.Exponent = value; } }

        System.DateTime dt = System.DateTime.Now; /// Ugly hack for creating a new datastructure containing the time stamp
        /// <summary>
        /// Given an XML element, the wrapper keeps that same object, so setting a property writes
        /// into it. Without one, it creates a gram element with the plain prefix and exponent 0,
        /// which isValid reports as invalid.
        /// </summary>
        public UnitElement(UnitElementType element = null)
        {
            if (element != null) { xmlElement = element; return; }
            xmlElement = new UnitElementType();
            xmlElement.Exponent = 0;
            xmlElement.Prefix = UnitPrefixEnum.PLAIN;
            xmlElement.UnitType = UnitEnum.GRAM;
        }

        public UnitElement(UnitEnum unitType_, UnitPrefixEnum unitPrefix_, int exponent_ = 1)
        {
            xmlElement = new UnitElementType();
            this.unitType = unitType_;
            this.prefix = unitPrefix_;
            this.exponent = exponent_;
            
        }
        
        public UnitElement inverted()
        {
            // Builds a new backing object, so the inverted copy never writes into this element's
            // XML object.
            UnitElement ue = new UnitElement(unitType, prefix, exponent);
            ue.exponent = -ue.exponent;
            return ue;

        }

        public bool isValid()
        {
             return exponent != 0;
        }

        /// <summary>
        /// True for the same type, for two time types, or for two length types; GRAM and VARIABLE
        /// are not compatible. Always false when the other element has exponent 0, which is how
        /// Unit.getReduced skips erased entries.
        /// </summary>
        public bool compatibleWith(UnitElement ue)
        {
            if (!ue.isValid()) return false;
            if (unitType == ue.unitType) return true;
            if (unitType == UnitEnum.MINUTE
                        || unitType == UnitEnum.HOUR
                        || unitType == UnitEnum.SECOND)
                if (ue.unitType == UnitEnum.MINUTE
                            || ue.unitType == UnitEnum.HOUR
                            || ue.unitType == UnitEnum.SECOND)
                    return true;
            if (unitType == UnitEnum.METER
                        || unitType == UnitEnum.INCH
                        || unitType == UnitEnum.CM
                        || unitType == UnitEnum.MILE_US)
                if (ue.unitType == UnitEnum.METER
                            || ue.unitType == UnitEnum.INCH
                            || ue.unitType == UnitEnum.CM
                            || ue.unitType == UnitEnum.MILE_US)
                    return true;

            return false;
        }

        /// <summary>
        /// Guaranteed to be the ISO representation of the unit. This simplifies managing units tremendously.
        /// </summary>
        /// <returns></returns>
        public Pair<double, UnitElement> getAsIsoElement()
        {
            // The prefix gives a power of 1000, time and length types multiply in their size in
            // seconds or meters, and the factor is that base raised to the exponent. So mg^-1
            // gives 0.001^-1 = 1000 with g^-1, hr^-1 gives 1/3600 with s^-1, and cm^2 gives 0.0001
            // with m^2.
            double isoBase = 0;
            switch (prefix) // To base 10
            {
                case UnitPrefixEnum.NANO:
                    isoBase = 1.0 / 1000.0 / 1000.0 / 1000.0;
                    break;
                case UnitPrefixEnum.MICRO:
                    isoBase = 1.0 / 1000.0 / 1000.0;
                    break;
                case UnitPrefixEnum.MILLI:
                    isoBase = 1.0 / 1000.0;
                    break;
                case UnitPrefixEnum.PLAIN:
                    isoBase = 1.0;
                    break;
                case UnitPrefixEnum.KILO:
                    isoBase = 1.0 * 1000.0;
                    break;
                case UnitPrefixEnum.MEGA:
                    isoBase = 1.0 * 1000.0 * 1000.0;
                    break;
                case UnitPrefixEnum.GIGA:
                    isoBase = 1.0 * 1000.0 * 1000.0 * 1000.0;
                    break;
                default:
                    Custom_Assert.ASSERT(false);
                    break;
            }
            Custom_Assert.ASSERT(isoBase != 0);

            UnitEnum isoType;
            switch (unitType) // Handle the special cases first
            {
                case UnitEnum.GRAM:
                    isoType = UnitEnum.GRAM;
                    break;
                case UnitEnum.LITER:
                    isoType = UnitEnum.LITER;
                    break;
                case UnitEnum.SECOND:
                    isoType = UnitEnum.SECOND;
                    break;
                case UnitEnum.MINUTE: // Handle time
                    isoBase = isoBase * 60.0;
                    isoType = UnitEnum.SECOND;
                    break;
                case UnitEnum.HOUR://
                    isoBase = isoBase * (60.0 * 60);
                    isoType = UnitEnum.SECOND;
                    break;
                case UnitEnum.METER:
                    isoType = UnitEnum.METER;
                    break;
                case UnitEnum.MILE_US:
                    isoBase = isoBase * 1609.34721869; // According to common wisdom
                    isoType = UnitEnum.METER;
                    break;
                case UnitEnum.INCH:
                    isoBase = isoBase * 0.0254;
                    isoType = UnitEnum.METER;
                    break;
                case UnitEnum.CM:
                    isoBase = isoBase * (1.0 / 100.0);
                    isoType = UnitEnum.METER;
                    break;
                case UnitEnum.MOL:
                    isoType = UnitEnum.MOL;
                    break;
                case UnitEnum.INTERNATIONAL_UNIT:
                    isoType = UnitEnum.INTERNATIONAL_UNIT;
                    break;
                case UnitEnum.UNIT:
                    isoType = UnitEnum.UNIT;
                    break;
                case UnitEnum.PERCENT:
                    isoType = UnitEnum.PERCENT;
                    break;
                case UnitEnum.VARIABLE:
                    isoType = UnitEnum.VARIABLE;
                    break;
                default:
                    Custom_Assert.ASSERT(false);
                    // A unit type not listed gives factor 0 and an element with exponent 0.
                    return new Pair<double,UnitElement>(0, new UnitElement());
            }

            double calc = Math.Pow(isoBase, exponent);
            return new Pair<double, UnitElement>(calc, new UnitElement(isoType, UnitPrefixEnum.PLAIN, exponent));
        }

        /// <summary>
        /// Refactors the current prefix if it is possible to refactor it. The value "change" tells how much the prefix is to be changed.
        /// </summary>
        /// <returns>The factor to be multiplied with value, and the changed unit.</returns>
        public Pair<double, UnitElement> refactor(int change)
        {
            // These types are returned as a new element with the same prefix and a factor of 1,
            // whatever the change.
            switch (unitType) // Special cases
            {
                case UnitEnum.HOUR:
                case UnitEnum.MINUTE:
                case UnitEnum.SECOND:
                case UnitEnum.INCH:
                case UnitEnum.CM:
                case UnitEnum.INTERNATIONAL_UNIT:
                case UnitEnum.UNIT:
                case UnitEnum.PERCENT:
                    return new Pair<double, UnitElement>(1.0, new UnitElement(unitType, prefix, exponent));
            }

            UnitPrefixEnum newPrefix;
            try
            {
                // Relies on the prefix enum values being consecutive in scale order. The cast
                // itself does not throw for out-of-range values, so a prefix past NANO or GIGA is
                // thrown here and the catch keeps the current prefix.
                newPrefix = (UnitPrefixEnum)((int)prefix + change); // << Swichtchy switchy! Hope it works :-)
                if (!Enum.IsDefined(typeof(UnitPrefixEnum), newPrefix)) throw new ArgumentOutOfRangeException("change");
            }
            catch (Exception)
            {
                newPrefix = prefix;
            }

            UnitElement refactored = new UnitElement(unitType, newPrefix, exponent);

            // The factor converts a value from the old prefix to the new one: kg to g gives 1000 /
            // 1 = 1000. For mL^-1 to L^-1 it is 0.001^-1 / 1^-1 = 1000, since the exponent is
            // applied in both ISO factors. If the prefix could not change, both factors match and
            // the result is 1.
            Pair<double, UnitElement> originalIso = getAsIsoElement();
            Pair<double, UnitElement> newIso = refactored.getAsIsoElement();
            double ret = originalIso.First / newIso.First;
            return new Pair<double, UnitElement>(ret, refactored);
        }

        /// <summary>
        /// Writes prefix text, type text and then an exponent marker; an exponent of 0 gives an
        /// empty string. With alwaysPositiveExponent the sign is dropped, which Unit.toString needs
        /// because it writes '/' itself.
        /// </summary>
        public string toString(bool alwaysPositiveExponent = false)
        {
            string res ="";
            if (exponent != 0)
            {
                switch (prefix) {
                    case UnitPrefixEnum.NANO  : res += Util._("n");  break;
                    case UnitPrefixEnum.MICRO : res += Util._("mc"); break;
                    case UnitPrefixEnum.MILLI : res += Util._("m");  break;
                    case UnitPrefixEnum.PLAIN :                      break;
                    case UnitPrefixEnum.KILO  : res += Util._("k");  break;
                    case UnitPrefixEnum.MEGA  : res += Util._("M");  break;
                    case UnitPrefixEnum.GIGA  : res += Util._("G");  break;
                    default: Custom_Assert.ASSERT(false); break;
                }

                switch (unitType) {
                    case UnitEnum.GRAM          : res += Util._("g");    break;
                    case UnitEnum.LITER         : res += Util._("L");    break;
                    case UnitEnum.SECOND        : res += Util._("s");    break;
                    case UnitEnum.MINUTE        : res += Util._("min");  break;
                    case UnitEnum.HOUR          : res += Util._("hr");   break;
                    case UnitEnum.METER         : res += Util._("m");    break;
                    case UnitEnum.MILE_US       : res += Util._("mi U.S.");     break;
                    case UnitEnum.INCH          : res += Util._("inch"); break;
                    case UnitEnum.CM            : res += Util._("cm");   break;
                    case UnitEnum.MOL           : res += Util._("mol");  break;
                    case UnitEnum.INTERNATIONAL_UNIT : res += Util._("IU"); break;
                    case UnitEnum.UNIT          : res += Util._("units"); break;
                    case UnitEnum.PERCENT       : res += Util._("%");    break;
                    // VARIABLE passes the same string as GRAM, so kgPt and kg get the same text.
                    case UnitEnum.VARIABLE      : res += Util._("g");    break;
                    default: Custom_Assert.ASSERT(false); break;
                }

                // An exponent of 1 gets no marker, 2 and 3 get superscript digits, and others get
                // a caret form, so exponent -2 without the flag ends in "^-2".
                int exp = alwaysPositiveExponent ? Math.Abs(exponent) : exponent;
                if (exp == 1) { } // Nothing
                else if (exp == 2) res += "²";
                else if (exp == 3) res += "³";
                else res += "^" + exp;
            }
            return res;
        }
    }
}
