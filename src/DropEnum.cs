namespace DrugLib {
    /**
    * Enums that holds information on formaters and infusionbars and mapping between them
    * and the drops in the topologic model(s).
    * @long Enumeration for Infusion and Formater compatible drops*/
    public enum DropEnum {
        /// <summary>
        /// NumberOf stays last so it equals the number of drop sites.
        /// </summary>
        NeckLeft, NeckRight, 
        ArmLeft, ArmRight, 
        HandLeft,  HandRight, 
        FootLeft,  FootRight,
        FemoralVeinLeft,   FemoralVeinRight,
        TibiaLeft,   TibiaRight,
        NumberOf
    };
}
