/*
 * Builds fixed lists of unit display strings and hands them out per AdminUnitTypeEnum value
 * through a lazily created shared instance. getDrugUnitEnumeration returns the dose unit list for
 * a type and getDrugConcentrationUnitEnumeration returns the concentration unit list. Every string
 * comes from calling toString on an entry of the indexed unitList table when the constructor runs.
 * The table, the numbered slots of enumerations and the two switch statements must therefore stay
 * in step. getUnitFromString works the other way, turning a display string back into the first
 * unitList entry whose text matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilLib;
using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;

namespace DrugLib {
    public class UnitMap {
        /// <summary>
        /// Created on the first read of Instance and reused after that. The constructor is public,
        /// so other code can still build separate instances with the same contents.
        /// </summary>
        private static UnitMap instance;
        /// <summary>
        /// Jagged array indexed by slot number, where each slot holds the display strings for one
        /// group of units. Slot 0 is never assigned, so it stays null, and both getters fall back
        /// to it.
        /// </summary>
        private string[][] enumerations;
        public static UnitMap Instance {
            get {
                if (instance == null) {
                    instance = new UnitMap();
                }
                return instance; //its a lazy singleton
            }
        }

        /// <summary>
        /// Position is load-bearing here because the constructor picks entries by index. Inserting
        /// or removing an entry shifts every later index and changes the lists built from them, so
        /// new units belong at the end. Entries 56 and 75 are the same expression and produce the
        /// same text, so getUnitFromString resolves that text to entry 56.
        /// </summary>
        private Unit[] unitList = new Unit[]{ Unit.g, //0
                                              Unit.mg, //1
                                              Unit.ug, //2
                                              Unit.mol, //3
                                              Unit.mmol, //4
                                              Unit.l, //5
                                              Unit.ml, //6
                                              Unit.g.div(Unit.kgPt), //7
                                              Unit.mg.div(Unit.kgPt), //8
                                              Unit.ug.div(Unit.kgPt), //9
                                              Unit.mol.div(Unit.kgPt), //10
                                              Unit.mmol.div(Unit.kgPt),  //11
                                              Unit.g.div(Unit.l), //12
                                              Unit.g.div(Unit.ml), //13
                                              Unit.mg.div(Unit.l), //14
                                              Unit.mg.div(Unit.ml), //15
                                              Unit.ug.div(Unit.l), //16
                                              Unit.ug.div(Unit.ml), //17
                                              Unit.mol.div(Unit.l), //18
                                              Unit.mol.div(Unit.ml), //19
                                              Unit.mmol.div(Unit.l), //20
                                              Unit.mmol.div(Unit.ml), //21
                                              Unit.g.div(Unit.kgPt).div(Unit.l), //22
                                              Unit.g.div(Unit.kgPt).div(Unit.ml), //23
                                              Unit.mg.div(Unit.kgPt).div(Unit.l), //24
                                              Unit.mg.div(Unit.kgPt).div(Unit.ml), //25
                                              Unit.ug.div(Unit.kgPt).div(Unit.l), //26
                                              Unit.ug.div(Unit.kgPt).div(Unit.ml), //27
                                              Unit.mol.div(Unit.kgPt).div(Unit.l), //28
                                              Unit.mol.div(Unit.kgPt).div(Unit.ml), //29
                                              Unit.mmol.div(Unit.kgPt).div(Unit.l), //30
                                              Unit.mmol.div(Unit.kgPt).div(Unit.ml), //31
                                              Unit.iu, //32
                                              Unit.iu.div(Unit.ml), //33

                                              Unit.iu.div(Unit.kgPt).div(Unit.ml), //34
                                              Unit.u, //35
                                              Unit.u.div(Unit.ml), //36
                                              Unit.l.div(Unit.hr), //37
                                              Unit.ml.div(Unit.hr), //38
                                              Unit.l.div(Unit.minute), //39
                                              Unit.ml.div(Unit.minute), //40
                                              Unit.l.div(Unit.s), //41
                                              Unit.ml.div(Unit.s), //42

                                              Unit.procent, //43
                                              new Unit(), //44
                                              Unit.ul, //45
                                              Unit.ug.div(Unit.kgPt).div(Unit.minute), //46
                                              Unit.ug.div(Unit.minute), //47
                                              Unit.mg.div(Unit.hr), //48
                                              Unit.mg.div(Unit.minute), //49
                                              Unit.ug.div(Unit.kgPt).div(Unit.hr), //50
                                              Unit.ul.div(Unit.hr), //51
                                              Unit.ul.div(Unit.minute), //52
                                              Unit.ul.div(Unit.s), //53
                                              Unit.g.div(Unit.hr), //54
                                              Unit.g.div(Unit.minute), //55
                                              Unit.ug.div(Unit.hr), //56
                                              Unit.mol.div(Unit.hr), //57
                                              Unit.mol.div(Unit.minute), //58
                                              Unit.mmol.div(Unit.hr),  //59
                                              Unit.mmol.div(Unit.minute), //60
                                              Unit.iu.div(Unit.hr), //61
                                              Unit.iu.div(Unit.minute), //62
                                              Unit.g.div(Unit.kgPt).div(Unit.hr), //63
                                              Unit.g.div(Unit.kgPt).div(Unit.minute), //64
                                              Unit.mg.div(Unit.kgPt).div(Unit.hr), //65
                                              Unit.mg.div(Unit.kgPt).div(Unit.minute), //66
                                              Unit.mol.div(Unit.kgPt).div(Unit.hr), //67
                                              Unit.mol.div(Unit.kgPt).div(Unit.minute), //68
                                              Unit.mmol.div(Unit.kgPt).div(Unit.hr), //69 
                                              Unit.mmol.div(Unit.kgPt).div(Unit.minute), //70
                                              Unit.iu.div(Unit.kgPt).div(Unit.hr), //71
                                              Unit.iu.div(Unit.kgPt).div(Unit.minute), //72
                                              Unit.iu.div(Unit.kgPt), //73
                                              new Unit(new UnitElement (UnitEnum.CM, UnitPrefixEnum.PLAIN, 2)), //74
                                              Unit.ug.div(Unit.hr), //75 Not a real unit, but needed to translate correctly between DrugFile and AnaFysModel
                                              Unit.ug.div(Unit.hr).div(new Unit(new UnitElement (UnitEnum.CM, UnitPrefixEnum.PLAIN, 2))), //76 Same here
                                              Unit.inch, //77
                                              Unit.mg.div(Unit.inch) //78 Same here
                                              };

        /// <summary>
        /// All toString calls happen once, here, so the getters only return stored arrays. Each
        /// getter returns the same array object on every call, so a caller that writes into one
        /// changes it for every later caller.
        /// </summary>
        public UnitMap() {
            // Seventeen slots, numbered 0 to 16. They are filled out of numeric order below (16,
            // 15 and 14 come last), which is harmless because each assignment targets its own
            // slot.
            enumerations = new String[17][];

            // Slot 1 is the WEIGHT dose list. It holds entries 0 to 6, then entry 45, then the
            // kgPt-divided group 7 to 11, in exactly this written order.
            enumerations[1] = new String[]{unitList[0].toString(),unitList[1].toString(),unitList[2].toString(),unitList[3].toString(), //weight 
                                            unitList[4].toString(),unitList[5].toString(),
                                unitList[6].toString(),unitList[45].toString(),unitList[7].toString(), 
                                unitList[8].toString(),unitList[9].toString(),unitList[10].toString(),unitList[11].toString()};

            // Slot 2 holds entries 12 to 31 in index order: amounts over a volume, first plain and
            // then with the extra kgPt divisor. It is returned as the concentration list for both
            // WEIGHT and tivajej_v3.
            enumerations[2] = new String[]{ unitList[12].toString(),unitList[13].toString(),unitList[14].toString(),unitList[15].toString(), 
                                unitList[16].toString(),unitList[17].toString(),unitList[18].toString(),unitList[19].toString(),
                                unitList[20].toString(), unitList[21].toString(), unitList[22].toString(),unitList[23].toString(), //concentration
                                unitList[24].toString(), unitList[25].toString(),unitList[26].toString(),unitList[27].toString(),
                                unitList[28].toString(),unitList[29].toString(),unitList[30].toString(),unitList[31].toString()};
            
            // Slot 3 holds only the percent entry 43. It is what getDrugUnitEnumeration returns
            // for INFUSION.
            enumerations[3] = new String[]{unitList[43].toString()}; //administration/perfusionconcentration, %

            // Slot 4, the IU dose list, mixes entry 32, the volume entry 6 and entry 73.
            enumerations[4] = new String[]{unitList[32].toString(),unitList[6].toString(),unitList[73].toString()}; // infusion, constant
            
            // Slot 5 (IU concentration) and slot 9 (tivajej concentration) are built from the same
            // two entries, 33 and 34, but as two separate arrays.
            enumerations[5] = new String[]{unitList[33].toString(),unitList[34].toString()}; //administration, iu
            
            // Slot 6 is the UNIT dose list; like slot 4, it also offers the volume entry 6.
            enumerations[6] = new String[]{unitList[35].toString(),unitList[6].toString()}; //unit

            // Slot 7, the UNIT concentration list, has the single entry 36.
            enumerations[7] = new String[]{unitList[36].toString()}; //unit/ml 

            // Slot 8 lists entries 37 to 42: litre and millilitre rates over hour, minute and
            // second, alternating.
            enumerations[8] = new String[]{unitList[37].toString(),unitList[38].toString(), //volume
                unitList[39].toString(),unitList[40].toString(),unitList[41].toString(),unitList[42].toString()};
            enumerations[9] = new String[]{unitList[33].toString(),unitList[34].toString()}; //iu/ml_variant
            // Slot 10 uses the same twelve entries as 12 to 17 and 22 to 27, regrouped: the three
            // per-litre entries first, then the three per-millilitre ones, for both the plain and
            // the kgPt forms. Slot 11, built just below, holds entries 0 to 2 and is the tiva dose
            // list.
            enumerations[10] = new String[]{unitList[12].toString(),unitList[14].toString(),unitList[16].toString(),unitList[13].toString(), 
                                        unitList[15].toString(),unitList[17].toString(), unitList[22].toString(),unitList[24].toString(),
                                unitList[26].toString(), unitList[23].toString(), unitList[25].toString(), unitList[27].toString()};
            //concentrationVariantUnits

            enumerations[11] = new String[]{unitList[0].toString(),unitList[1].toString(),unitList[2].toString()}; //weightVariantUnits
            // Slot 12 is shared by the tiva and tiva_epi2 concentration lists.
            enumerations[12] = new String[]{unitList[12].toString(),unitList[15].toString(),unitList[17].toString()}; //concentrationUnitsWithoutKiloGramVariant
            // Slot 13, the tiva_epi2 dose list, starts with the millilitre rates 38, 40 and 42 and
            // puts the litre rates 37, 39 and 41 last.
            enumerations[13] = new String[]{unitList[38].toString(),unitList[40].toString(),unitList[42].toString(),unitList[46].toString(),unitList[50].toString(),unitList[49].toString(), unitList[48].toString(),unitList[47].toString(),unitList[37].toString(),unitList[39].toString(),unitList[41].toString()}; //TivaJejUnits
            // Slot 16, the tivajej_v3 dose list, is slot 15 plus two added groups: the mol and
            // mmol rates 57 to 60, inserted after entry 47, and 67 to 70, appended at the end.
            enumerations[16] = new String[]{unitList[37].toString(),unitList[38].toString(),unitList[40].toString(),unitList[42].toString(),unitList[48].toString(),unitList[49].toString(), unitList[47].toString(),unitList[57].toString(),unitList[58].toString(),unitList[59].toString(),unitList[60].toString(),unitList[65].toString(),unitList[66].toString(),unitList[50].toString(),unitList[46].toString(),unitList[67].toString(),unitList[68].toString(),unitList[69].toString(),unitList[70].toString()}; //flow, veno, epi2
            enumerations[15] = new String[]{unitList[37].toString(),unitList[38].toString(),unitList[40].toString(),unitList[42].toString(),unitList[48].toString(),unitList[49].toString(), unitList[47].toString(),unitList[65].toString(),unitList[66].toString(),unitList[50].toString(),unitList[46].toString()}; //flow, jej
            // Slot 14, the tivajej dose list, has the millilitre rates first, then the iu rates
            // 61, 62, 71 and 72, then the litre rates last.
            enumerations[14] = new String[]{unitList[38].toString(),unitList[40].toString(),unitList[42].toString(),unitList[61].toString(),unitList[62].toString(),unitList[71].toString(),unitList[72].toString(),unitList[37].toString(),unitList[39].toString(),unitList[41].toString()}; //tiva, jej
        }
        

        /// <summary>
        /// Returns the dose unit strings offered for an administration unit type. Any value without
        /// a case gets slot 0, which the constructor leaves null, so callers must handle a null
        /// result.
        /// </summary>
        public string[] getDrugUnitEnumeration(AdminUnitTypeEnum unitType) {
            switch (unitType) {
                case AdminUnitTypeEnum.WEIGHT:
                    return enumerations[1];
                case AdminUnitTypeEnum.INFUSION:
                    return enumerations[3];
                case AdminUnitTypeEnum.IU:
                    return enumerations[4];
                case AdminUnitTypeEnum.UNIT:
                    return enumerations[6];
                // tivajej_v3, tivajej and tivajej_epi2 map to slots 16, 14 and 15. Slot numbers do
                // not follow enum order, so check the slot comments in the constructor before
                // changing a case.
                case AdminUnitTypeEnum.tivajej_v3:
                    return enumerations[16];
                case AdminUnitTypeEnum.tivajej:
                    return enumerations[14];
                case AdminUnitTypeEnum.tivajej_epi2:
                    return enumerations[15];
                case AdminUnitTypeEnum.tiva:
                    return enumerations[11];
                case AdminUnitTypeEnum.tiva_epi2:
                    return enumerations[13];
                default:
                    return enumerations[0];
            }                       
        
        }

        /// <summary>
        /// Concentration counterpart of getDrugUnitEnumeration. INFUSION falls to slot 0 here, just
        /// like unlisted values, so it yields null.
        /// </summary>
        public string[] getDrugConcentrationUnitEnumeration(AdminUnitTypeEnum unitType) {
            switch (unitType) {
                case AdminUnitTypeEnum.WEIGHT:
                    return enumerations[2];
                case AdminUnitTypeEnum.INFUSION:
                    return enumerations[0];
                case AdminUnitTypeEnum.IU:
                    return enumerations[5];
                case AdminUnitTypeEnum.UNIT:
                    return enumerations[7];

                // tivajej_v3 reuses the WEIGHT concentration list, slot 2.
                case AdminUnitTypeEnum.tivajej_v3:
                    return enumerations[2];
                case AdminUnitTypeEnum.tivajej:
                    return enumerations[9];
                case AdminUnitTypeEnum.tivajej_epi2:
                    return enumerations[10];
                // tiva and tiva_epi2 share slot 12 for concentration, while their dose lists
                // differ (slots 11 and 13).
                case AdminUnitTypeEnum.tiva:
                    return enumerations[12];
                case AdminUnitTypeEnum.tiva_epi2:
                    return enumerations[12];
                default:
                    return enumerations[0];
            }     
        }

        /// <summary>
        /// Reverse lookup by display text. It returns the first unitList entry whose toString
        /// equals unitName, or null when none matches, so only units present in the table can be
        /// found. For the text of Unit.mg.div(Unit.ml), it returns entry 15.
        /// </summary>
        public Unit getUnitFromString(string unitName) {
            IEnumerable<Unit> res = from u in unitList 
                                      where u.toString() == unitName select u;
            // The query is deferred, so Count() walks the whole table calling toString on every
            // entry, and First() then walks it again up to the match. Nothing is cached between
            // calls.
            if (res.Count() == 0) return null;
            return  res.First();
        }
    }
    
}
