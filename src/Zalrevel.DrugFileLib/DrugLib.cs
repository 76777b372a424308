/*
 * Maps the drug file's XML onto plain classes for XmlSerializer: a root holding drug entries and
 * administration entries with their attributes, where each unit value is a number plus a list of
 * prefixed unit elements with exponents. DrugInformation and DrugAdminInfo take these objects in
 * their constructors.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Zalrevel.DL.Enumerations;
using Zalrevel.DrugFileLib.Enumerations;

namespace Zalrevel.DrugFileLib
{
    /// <summary>
    /// The XML binding of the drug file: the drugs and their administrations.
    /// </summary>
    [XmlRoot("DrugLib")]
    public class DrugLib
    {
        public DrugInfosType DrugInfos { get; set; }
        public DrugAdminInfosType DrugAdminInfos { get; set; }

        /// <summary>
        /// Deserializes into a new object and copies its two lists across, so an existing instance
        /// is filled in place; malformed XML makes XmlSerializer throw InvalidOperationException.
        /// </summary>
        public void FromXmlStream(Stream stream)
        {
            DrugLib read = (DrugLib)new XmlSerializer(typeof(DrugLib)).Deserialize(stream);
            DrugInfos = read.DrugInfos;
            DrugAdminInfos = read.DrugAdminInfos;
        }
    }

    public class DrugInfosType
    {
        /// <summary>
        /// XmlElement makes each DrugInfo a direct child, with no wrapping list element.
        /// </summary>
        [XmlElement("DrugInfo")]
        public List<DrugInfoType> DrugInfoCol { get; set; } = new List<DrugInfoType>();
    }

    public class DrugAdminInfosType
    {
        [XmlElement("DrugAdminInfo")]
        public List<DrugAdminInfoType> DrugAdminInfoCol { get; set; } = new List<DrugAdminInfoType>();
    }

    public class DrugInfoType
    {
        [XmlAttribute] public DrugEnum DrugId { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public DrugCategoryEnum Category { get; set; }
        [XmlAttribute] public string VariableConcentration { get; set; }
        [XmlAttribute] public string VariableConcentrationNebulizer { get; set; }
        [XmlAttribute] public string VariableBase { get; set; }
        [XmlAttribute] public bool ConvertVolumeToAmount { get; set; }
        /// <summary>
        /// No initializer, so a drug whose entry has no GramPrMol element keeps null here.
        /// </summary>
        public UnitValueType GramPrMol { get; set; }
    }

    public class DrugAdminInfoType
    {
        [XmlAttribute] public DrugEnum DrugId { get; set; }
        [XmlAttribute] public AdminTypeEnum AdminType { get; set; }
        [XmlAttribute] public AdminUnitTypeEnum UnitType { get; set; }
        [XmlAttribute] public FocusPictureTypeEnum FocusPicture { get; set; }
        [XmlAttribute] public EditionEnum Edition { get; set; }
        [XmlAttribute] public bool InDemo { get; set; }
        [XmlAttribute] public string RFID { get; set; }
        [XmlAttribute] public int DisplayDecimals { get; set; }
        public UnitValueType Concentration { get; set; }
        public UnitValueType DefaultValue { get; set; }
        public UnitValueType MaxValue { get; set; }
    }

    public class UnitValueType
    {
        [XmlAttribute] public double Value { get; set; }
        /// <summary>
        /// Initialized so a value without a Unit element still has an empty unit list.
        /// </summary>
        public UnitListType Unit { get; set; } = new UnitListType();
    }

    public class UnitListType
    {
        [XmlElement("UnitElement")]
        public List<UnitElementType> UnitElementCol { get; set; } = new List<UnitElementType>();
    }

    public class UnitElementType
    {
        /// <summary>
        /// Absent attributes keep these initializers: a plain prefix and an exponent of 1.
        /// </summary>
        [XmlAttribute] public UnitPrefixEnum Prefix { get; set; } = UnitPrefixEnum.PLAIN;
        [XmlAttribute] public UnitEnum UnitType { get; set; }
        [XmlAttribute] public int Exponent { get; set; } = 1;
    }

    /// <summary>
    /// A temperature with the scale it is given in.
    /// </summary>
    public class TemperatureUnitType
    {
        [XmlAttribute] public double Value { get; set; }
        [XmlAttribute] public TemperatureTypeEnum TempType { get; set; }
    }
}
