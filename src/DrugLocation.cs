using Zalrevel.DrugFileLib.Enumerations;

/// <summary>
/// DrugLocation class is used for managing of the posibilities of the drugs.
/// </summary>
namespace DrugLib
{
    /// <summary>
    /// Bit-flag set of locations stored as a uint.
    /// </summary>
    public class DrugLocation
    {
        uint value;

        /// <summary>
        /// Is private, just to show how the class is working
        /// </summary>
        /// <param name="value_"></param>
        private DrugLocation(uint value_)
        {
            value = value_;
        }

        public DrugLocation(DrugLocationEnum value_)
        {
            value = (uint)value_;
        }

        public DrugLocation(DrugLocation rhs)
        {
            this.value = rhs.value;
        }

        public bool Equals(DrugLocation rhs)
        {
            return value == rhs.value;
        }

        public bool usedAt(DrugLocation location)
        {
            // True only when every bit of location is also set here, so a location with several
            // bits needs all of them. A location of 0 is always true.
            return (value & location.value) == location.value;
        }
    }
}
