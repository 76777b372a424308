/*
 * Names the pictures a route can show; DrugAdminInfo keeps one for each administration, read from
 * the FocusPicture attribute of the drug file.
 */
namespace Zalrevel.DL.Enumerations
{
    /// <summary>
    /// The picture that shows a drug's administration route.
    /// </summary>
    public enum FocusPictureTypeEnum
    {
        None,
        IntraVenouslyPicture,
        DirectVenousPicture,
        DirectVenousinMedKitPictureActive,
        JVWithMedsPicturePassive,
        JVWithMedsPictureActive,
        JVWithMedsPicturePassive18G,
        JVWithMedsPictureActive18G,
        JVWithMedsPicturePassive14G,
        JVWithMedsPictureActive14G,
        OralPicture,
        OralnCIR,
        Bosmin_Jelco18GUL
    }
}
