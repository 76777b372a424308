using Zalrevel.DL.Enumerations;
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib
{
    /// <summary>
    /// One administration route of a drug, with its default, maximum and concentration.
    /// </summary>
    public class DrugAdminInfo
    {
        public DrugEnum drugEnum;
        public AdminTypeEnum adminType;
        public AdminUnitTypeEnum unitType;
        public FocusPictureTypeEnum focusPicture;
        public EditionEnum edition;
        public bool inDemo;
        public string drugRFID;
        public int displayDecimals;
        public UnitValue concentration;
        public UnitValue defaultValue;
        public UnitValue maxValue;

        static readonly Unit gramPerKgPerSecond = Unit.g.div(Unit.kgPt).div(Unit.s);

        public DrugAdminInfo(DrugAdminInfoType info, UnitValue maxValue_)
        {
            drugEnum = info.DrugId;
            adminType = info.AdminType;
            unitType = info.UnitType;
            focusPicture = info.FocusPicture;
            edition = info.Edition;
            inDemo = info.InDemo;
            drugRFID = info.RFID;
            displayDecimals = info.DisplayDecimals;
            maxValue = maxValue_;
        }

        public DrugAdminInfo DeepCopy()
        {
            DrugAdminInfo copy = (DrugAdminInfo)MemberwiseClone();
            copy.concentration = copyOf(concentration);
            copy.defaultValue = copyOf(defaultValue);
            copy.maxValue = copyOf(maxValue);
            return copy;
        }

        static UnitValue copyOf(UnitValue value)
        {
            return value == null ? null : new UnitValue(value);
        }

        /// <summary>
        /// The value in ISO units, an amount in mol turned into grams through the drug's g/mol.
        /// </summary>
        public UnitValue normalizeUnit(UnitValue unitValue)
        {
            UnitValue gramPrMol = molarMass(unitValue.unit);
            if (gramPrMol != null)
                unitValue = unitValue.mul(gramPrMol);
            return unitValue.getAsIsoValue();
        }

        /// <summary>
        /// The inverse of normalizeUnit: an ISO weight in targetUnit.
        /// </summary>
        public UnitValue denormalizeUnit(double isoWeight, Unit targetUnit)
        {
            UnitValue gramPrMol = molarMass(targetUnit);
            if (gramPrMol != null)
                isoWeight /= gramPrMol.getAsIsoValue().value;
            return new UnitValue(isoWeight / targetUnit.getAsIsoUnit().First, targetUnit);
        }

        public UnitValue convertToGramPerKgPerSecond(UnitValue unitValue)
        {
            return normalizeUnit(unitValue).getConvertedTo(gramPerKgPerSecond);
        }

        public UnitValue convertFromGramPerKgPerSecond(double isoWeight, Unit targetUnit)
        {
            return denormalizeUnit(isoWeight * gramPerKgPerSecond.getAsIsoUnit().First, targetUnit);
        }

        /// <summary>
        /// The drug's g/mol where the unit counts mol and the drug has one, else null.
        /// </summary>
        UnitValue molarMass(Unit unit)
        {
            return unit.unitIsMol() ? DrugListManager.gramPrMol(drugEnum) : null;
        }
    }
}
