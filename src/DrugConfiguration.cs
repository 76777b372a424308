using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib
{
    /// <summary>
    /// The edition the library is configured for; the host program sets it.
    /// </summary>
    public static class DrugConfiguration
    {
        public static EditionEnum currentEdition = EditionEnum.STANDARD;

        public static bool getIsDrugInCurrentEdition(EditionEnum edition)
        {
            return edition <= currentEdition;
        }
    }
}
