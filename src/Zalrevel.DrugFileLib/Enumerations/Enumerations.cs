using System;

namespace Zalrevel.DrugFileLib.Enumerations
{
    public enum UnitEnum
    {
        GRAM, LITER, SECOND, MINUTE, HOUR, METER, MILE_US, INCH, CM, MOL, INTERNATIONAL_UNIT, UNIT, PERCENT,
        /// <summary>
        /// The patient's weight, printed as grams: kg of patient prints "kg".
        /// </summary>
        VARIABLE
    }

    /// <summary>
    /// Consecutive and in scale order: UnitElement.refactor moves through them by adding to the value.
    /// </summary>
    public enum UnitPrefixEnum
    {
        NANO, MICRO, MILLI, PLAIN, KILO, MEGA, GIGA
    }

    public enum TemperatureTypeEnum
    {
        CELSIUS, KELVIN, FAHRENHEIT
    }

    public enum DrugEnum
    {
        Adrenaline, Dopamine, Fentanyl, Heparin, Ketamine, Lidocaine, Rocuronium, SodiumBicarbonate,
        CustomDrug1, CustomDrug2, CustomDrug3, CustomDrug4
    }

    public enum DrugCategoryEnum
    {
        ANAESTHETIC, ANALGESIC, ANTICOAGULANT, CARDIOVASCULAR, ELECTROLYTE, MUSCLE_RELAXANT
    }

    public enum AdminTypeEnum
    {
        AdministerationVenousInjection,
        AdministerationVenousInfusion,
        AdministerationIntraosseousInfusion,
        IntraVenouslyPicture,
        DirectVenousPicture,
        JVPicture,
        JV8Picture,
        INSTRUMENT_OVERRIDE
    }

    /// <summary>
    /// Which unit menus (UnitMap) a drug administration offers.
    /// </summary>
    public enum AdminUnitTypeEnum
    {
        WEIGHT, INFUSION, IU, UNIT, tivajej_v3, tivajej, tivajej_epi2, tiva, tiva_epi2
    }

    /// <summary>
    /// Bit flags of the places a drug is used at; the values are the host program's.
    /// </summary>
    [Flags]
    public enum DrugLocationEnum : uint
    {
    }

    /// <summary>
    /// Ordered: an edition holds the entries of its own and the lower editions.
    /// </summary>
    public enum EditionEnum
    {
        STANDARD, ADVANCED
    }
}
