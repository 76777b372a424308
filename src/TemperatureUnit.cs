/*
 * Holds a temperature as a value plus a scale, stored in an XML TemperatureUnitType object, and
 * converts it to Celsius, Kelvin or Fahrenheit on request. The private value and type properties
 * read and write that object directly. The constructor taking a TemperatureUnitType therefore
 * shares it, while the other constructors make their own. getValue with a scale dispatches to the
 * three converters, each of which switches on the stored scale.
 */
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;
using UtilLib;

namespace DrugLib
{
    public class TemperatureUnit
    {
        TemperatureUnitType xmlTemperatureUnit;

        double value { get { return xmlTemperatureUnit.Value; } set { xmlTemperatureUnit.Value = value; } }
        TemperatureTypeEnum type { get { return xmlTemperatureUnit.TempType; } set { xmlTemperatureUnit.TempType = value; } }

        public TemperatureUnit(TemperatureUnitType temperatureUnit)
        {
            xmlTemperatureUnit = temperatureUnit;
        }

        public TemperatureUnit()
        {
            xmlTemperatureUnit = new TemperatureUnitType();
            value = 0;
            type = TemperatureTypeEnum.CELSIUS;
        }

        /// <summary>
        /// Copies value and scale into a fresh backing object, so later changes to either instance
        /// do not reach the other.
        /// </summary>
        public TemperatureUnit(TemperatureUnit temp)
        {
            xmlTemperatureUnit = new TemperatureUnitType();
            this.value = temp.value;
            this.type = temp.type;
        }

        public TemperatureUnit(double value_, TemperatureTypeEnum type_)
        {
            xmlTemperatureUnit = new TemperatureUnitType();
            this.value = value_;
            this.type = type_;
        }

        public double getValue()
        { return value; }

        public double getValue(TemperatureTypeEnum asType)
        {
            switch (asType)
            {
                case TemperatureTypeEnum.CELSIUS:
                    return getCelsius();
                case TemperatureTypeEnum.KELVIN:
                    return getKelvin();
                case TemperatureTypeEnum.FAHRENHEIT:
                    return getFahrenheit();
            }
            // A scale outside the three handled ones reaches the assertion and then gives 0.
            Custom_Assert.ASSERT(false);
            return 0;
        }

        void setValue(double newValue, TemperatureTypeEnum newType)
        {
            value = newValue;
            type = newType;
        }

        TemperatureTypeEnum getType()
        { return type; }

        string getUnitString()
        {
            return getUnitString(type);
        }

        static string getUnitString(TemperatureTypeEnum type)
        {
            switch (type)
            {
                case TemperatureTypeEnum.KELVIN:
                    return Util._("r|°K");
                case TemperatureTypeEnum.CELSIUS:
                    return Util._("r|°C");
                case TemperatureTypeEnum.FAHRENHEIT:
                    return Util._("r|°F");
            }
            Custom_Assert.ASSERT(false);
            return "";
        }

        /// <summary>
        /// Converts from the stored scale: 300 K gives 26.85, and 212 °F gives (212 - 32) / 1.8 =
        /// 100.
        /// </summary>
        protected double getCelsius()
        {
            switch (type)
            {
                case TemperatureTypeEnum.CELSIUS:
                    return this.value;
                case TemperatureTypeEnum.KELVIN:
                    return this.value - 273.15;
                case TemperatureTypeEnum.FAHRENHEIT:
                    return (this.value - 32.0) / 1.8;
            }
            Custom_Assert.ASSERT(false);
            return this.value;
        }

        /// <summary>
        /// 25 °C gives 298.15, and 32 °F gives (32 + 459.67) / 1.8 = 273.15.
        /// </summary>
        protected double getKelvin()
        {
            switch (type)
            {
                case TemperatureTypeEnum.CELSIUS:
                    return this.value + 273.15;
                case TemperatureTypeEnum.KELVIN:
                    return this.value;
                case TemperatureTypeEnum.FAHRENHEIT:
                    return (this.value + 459.67) / 1.8;
            }
            Custom_Assert.ASSERT(false);
            return this.value;
        }

        /// <summary>
        /// 100 °C gives 1.8 × 100 + 32 = 212, and 273.15 K gives 491.67 - 459.67 = 32.
        /// </summary>
        protected double getFahrenheit()
        {
            switch (type)
            {
                case TemperatureTypeEnum.CELSIUS:
                    return 1.8 * this.value + 32.0;
                case TemperatureTypeEnum.KELVIN:
                    return 1.8 * this.value - 459.67;
                case TemperatureTypeEnum.FAHRENHEIT:
                    return this.value;
            }
            Custom_Assert.ASSERT(false);
            return this.value;
        }

        /// <summary>
        /// Compares the raw stored value and scale exactly, so 0 °C and 273.15 K are not equal even
        /// though they are the same temperature.
        /// </summary>
        public bool Equals(TemperatureUnit rhs)
        {
            return type == rhs.type && value == rhs.value;
        }
    }
}
