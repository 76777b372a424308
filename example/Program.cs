/*
 * Prints every catalogue drug with its category name and, under it, each concentration with its
 * route name, default dose and default amount, then converts a 2 mmol sodium bicarbonate dose to a
 * weight.
 */
using System;
using DrugLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLibExample
{
    /// <summary>
    /// Lists the drug catalogue as a caller of DrugLib would, then converts one dose.
    /// </summary>
    class Program
    {
        static void Main()
        {
            foreach (Drug drug in DrugList.get().getDrugs())
            {
                Console.WriteLine("{0} ({1})", drug, DrugList.get().getCategoryName(drug.getCategory()));
                foreach (Concentration conc in drug.getConcentrations())
                {
                    Console.WriteLine("  {0}: {1}, default dose {2} {3}, amount {4} {5}",
                        DrugList.get().getRouteName(conc.getRoute()), conc,
                        conc.getDefaultDose(), conc.getDoseUnitName(),
                        conc.getDefaultAmount(), conc.getAmountUnit());
                }
            }

            // normalizeUnit multiplies a mol amount by the drug's g/mol before going to ISO units,
            // so with the shipped 84 g/mol the 2 mmol become 0.168 g.
            Concentration bicarbonate = DrugList.get().getDrugFromDrugEnum(DrugEnum.SodiumBicarbonate).getDefaultConcentration();
            UnitValue dose = new UnitValue(2, Unit.mmol);
            Console.WriteLine("{0} of {1} weighs {2}", dose.toString(), bicarbonate.getDrug(),
                bicarbonate.normalizeUnit(dose).toNormalizedString());
        }
    }
}
