/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib
{
    public class DumpDrugList
    {
        public DumpDrugList()
        {
        }
    }
}
