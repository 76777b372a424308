using System;
using System.Globalization;

namespace UtilLib
{
    public static class Util
    {
        /// <summary>
        /// Marks a text for translation and gives it back.
        /// </summary>
        public static string _(string text)
        {
            return text;
        }

        /// <summary>
        /// The count of integer digits for values of 1 or more (1234 gives 4), else the negative
        /// decimal place of the first digit (0.5 gives -1, 0.0001234 gives -4). Zero gives 0.
        /// </summary>
        public static int firstDigitPos(double value)
        {
            if (value == 0)
                return 0;
            int exp = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            return exp >= 0 ? exp + 1 : exp;
        }

        /// <summary>
        /// The value rounded to significantDigits, without trailing zeros: 25.0 gives "25", 0.0001234 gives "0.0001234".
        /// </summary>
        public static string normalizedString(double value, int significantDigits)
        {
            int pos = firstDigitPos(value);
            int decimals = Math.Max(0, Math.Min(15, significantDigits - (pos > 0 ? pos : pos + 1)));
            return Math.Round(value, decimals).ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The XML binding keeps an exponent as an int; UnitElement reads it back through this.
        /// </summary>
        public static int IntValue(this int value)
        {
            return value;
        }
    }
}
