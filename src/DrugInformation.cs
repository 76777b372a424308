/*
 * Copies one drug's entry of the XML binding into fields the library reads directly: the
 * constructor takes name, category, the three variable names and the volume-to-amount flag, and
 * leaves gramPrMol null and both availability flags false.
 */
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib
{
    /// <summary>
    /// What the drug library knows of one drug. gramPrMol, inEdition and inDemo are set by DrugListManager.
    /// </summary>
    public class DrugInformation
    {
        public string displayName;
        public DrugCategoryEnum cat;
        public UnitValue gramPrMol;
        public string variableConcentration;
        public string variableConcentrationNebulizer;
        public string variableBase;
        public bool convertVolumeToAmount;
        public bool inEdition;
        public bool inDemo;

        public DrugInformation(DrugInfoType info)
        {
            displayName = info.Name;
            cat = info.Category;
            variableConcentration = info.VariableConcentration;
            variableConcentrationNebulizer = info.VariableConcentrationNebulizer;
            variableBase = info.VariableBase;
            convertVolumeToAmount = info.ConvertVolumeToAmount;
        }
    }
}
