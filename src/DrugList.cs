/*
 * Builds one shared catalogue of drugs from the default administration records. Records with the
 * same drug enum are grouped under one Drug as Concentration objects, and translated names for
 * every category and route seen are cached. DrugList is created lazily on the first get() call,
 * and its constructor loads English aliases, so the catalogue is filled before any lookup. Most
 * Concentration getters first run init(), which rewrites the record's picture once and derives
 * units, increments and decimal counts. Tools.Translate turns enum values and strings into
 * translation keys, and marks any key without a translation with a leading "¤".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrevel.DL.Enumerations;
using Zalrevel.DrugFile.Data.ProductInfo;
using Zalrevel.DrugFileLib.Enumerations;
using UnifiedTranslation;

namespace DrugLib
{
    public class DrugList
    {
		/// <summary>
		/// Holds the single instance; get() creates it on first use, which runs
		/// InitializeDrugList("en") through the private constructor.
		/// </summary>
		private static DrugList mInstance;
		
		public static DrugList get()
		{
			if(mInstance == null)
			{
				mInstance = new DrugList();
			}
			return mInstance;
		}
		
        /// <summary>
        /// Kept in insertion order until getDrugs() sorts this same list in place.
        /// </summary>
        private List<Drug> drugList = new List<Drug>();
        /// <summary>
        /// Only categories of loaded records get an entry, so getCategoryName throws
        /// KeyNotFoundException for any other category.
        /// </summary>
        private Dictionary<DrugCategoryEnum, string> categoryList = new Dictionary<DrugCategoryEnum, string>();

        /// <summary>
        /// Filled like categoryList, one translated name per route found in the records;
        /// getRouteName throws for routes never seen.
        /// </summary>
        private Dictionary<AdminTypeEnum, string> routeList = new Dictionary<AdminTypeEnum, string>();

        private DrugList()
        {
            InitializeDrugList("en");    
        }


        /// <summary>
        /// Appends to the existing lists without clearing them. A second call finds each drug
        /// already present and adds each record as a further concentration, and existing category
        /// and route names keep their first translation.
        /// </summary>
        public void InitializeDrugList(string drugAliasLanguage)
        {
            var drugListManager = DrugListManager.Instance;
            DrugAliasList aliasList = DrugAliasList.LoadFromDefaultLocation(drugAliasLanguage);
            List<DrugAdminInfo> defaultAdmins = DrugListManager.getDefaultAdminList();
            // With no default records the method returns at once, leaving the lists as they were.
            if (defaultAdmins == null)
                return;

            foreach (DrugAdminInfo dInfo in defaultAdmins)
            {
                // Override records are skipped before any bookkeeping, so they add no drug,
                // category or route.
                if (dInfo.adminType == AdminTypeEnum.INSTRUMENT_OVERRIDE)
                    continue;

                DrugCategoryEnum category = DrugListManager.getDrugCategory(dInfo.drugEnum);

                if (!categoryList.ContainsKey(category))
                {
                    categoryList.Add(category, Tools.Translate(category));
                }

                if (!routeList.ContainsKey(dInfo.adminType))
                {
                    routeList.Add(dInfo.adminType, Tools.Translate(dInfo.adminType));
                }

                string drugName = DrugListManager.getDrugName(dInfo.drugEnum);
                // The first record for a drug enum creates the Drug and becomes its default
                // concentration; later records for the same enum only add concentrations.
                Drug currDrug = this.getDrugFromDrugEnum(dInfo.drugEnum);
                
                if (currDrug == null) {
                    Concentration conc = new Concentration(dInfo);
                    currDrug = new Drug(dInfo.drugEnum, drugName, conc, category);

                    // Aliases are looked up by the untranslated drug name, and only when the Drug
                    // is first created.
                    currDrug.AliasNames = aliasList.GetAliases(drugName);

                    this.addDrug(currDrug);
                }
                else
                {
                    currDrug.addConcentration(new Concentration(dInfo));
                    
                }

                // Records for these two picture routes that have zero display decimals, no
                // concentration (null or zero) and a maximum different from the default get a
                // second concentration. This lets the drug offer a preset dose equal to the
                // maximum as well as the default, unless the record's picture is
                // Bosmin_Jelco18GUL.
                if(    dInfo.adminType == AdminTypeEnum.IntraVenouslyPicture
                   || dInfo.adminType == AdminTypeEnum.JVPicture
					)
                    { 
                    if(dInfo.displayDecimals == 0)
                    {
                        if( dInfo.concentration == null || dInfo.concentration.value == 0
                            )
                        {
                            if(dInfo.maxValue.value != dInfo.defaultValue.value 
                            && dInfo.focusPicture != FocusPictureTypeEnum.Bosmin_Jelco18GUL)
                            {
                                DrugAdminInfo dInfoExtra = dInfo.DeepCopy();

                                // The extra concentration's default is set to the record's
                                // maximum, so both its default and maximum dose are that value.
                                dInfoExtra.defaultValue = dInfoExtra.maxValue;
                                
                                currDrug.addConcentration(new Concentration(dInfoExtra));
                            }
                        }
                    }
                }
            }
        }

        public void addDrug(Drug drug)
        {
            drugList.Add(drug);
        }

        /// <summary>
        /// Sorts the internal list with DrugSortingClass on every call and returns the list itself,
        /// so changes made by callers alter the catalogue.
        /// </summary>
        public List<Drug> getDrugs()
        {
            IComparer<Drug> comparer = new DrugSortingClass();
            drugList.Sort(comparer);
            return drugList;
        }

        /// <summary>
        /// Searches in two passes, both case-insensitive. The first pass checks untranslated names
        /// across all drugs. The second checks each drug's translated name and then, if
        /// includeAlias is set, its aliases. An untranslated match on a later drug therefore wins
        /// over a translated match on an earlier one. Returns null when nothing matches.
        /// </summary>
        public Drug getDrugFromDrugName(string drugName, bool includeAlias)
        {
            foreach (Drug d in drugList)
            {
                if (d.getName().Equals(drugName, StringComparison.OrdinalIgnoreCase))
                    return d;
            }

            foreach (Drug d in drugList)
            {
                if (d.getTranslatedName().Equals(drugName, StringComparison.OrdinalIgnoreCase))
                    return d;

                if( includeAlias && d.AliasNames.Any(s => s.Equals(drugName, StringComparison.OrdinalIgnoreCase)))
                    return d;
            }

            return null;
        }

		public Drug getDrugFromDrugEnumString(string drugEnumName)
		{
			try
			{
				// Case-sensitive parse; a null, empty or unknown name throws and ends in the catch
				// below. A numeric string parses to that value and is found only if some drug has
				// that id.
				var drugEnum = (DrugEnum)Enum.Parse(typeof(DrugEnum), drugEnumName, false);
				return getDrugFromDrugEnum(drugEnum);
			}
			catch(Exception)
			{
                System.Diagnostics.Debug.WriteLine(String.Format("-> DrugList.getDrugFromDrugEnumString() ERROR. No DrugEnumName: {0}", drugEnumName));
			}
			return null;
		}



		/// <summary>
		/// Linear search returning the first drug with this id, or null.
		/// </summary>
		public Drug getDrugFromDrugEnum(DrugEnum drugEnum)
        {
            foreach (Drug d in drugList)
            {
                if (d.getId() == drugEnum)
                    return d;
            }

            return null;
        }


        /// <summary>
        /// Exact, case-sensitive RF_ID match over every concentration. Reading getRF_ID runs init()
        /// on each concentration reached, so a search finishes lazy setup for them.
        /// </summary>
        public Drug getDrugFromRF_ID(string RF_ID_)
        {
            foreach (Drug d in drugList)
            {
                if (d.hasRF_ID(RF_ID_))
                    return d;
            }

            return null;
        }
        
        /// <summary>
        /// Same search as getDrugFromRF_ID but returns the matching concentration, or null if none
        /// matches.
        /// </summary>
        public Concentration getConcectrationFromRF_ID(string RF_ID_)
        {
            foreach (Drug d in drugList)
            {
                Concentration conc = d.getConcentrationFromRF_ID(RF_ID_);
                if (conc != null)
                    return conc;
            }

            return null;
        }

        /// <summary>
        /// Builds and sorts a new list, leaving the internal list order untouched; an unused
        /// category gives an empty list.
        /// </summary>
        public List<Drug> getDrugsByCategory(DrugCategoryEnum category)
        {
            List<Drug> catDrugList = new List<Drug>();

            foreach (Drug d in drugList)
            {
                if (d.getCategory() == category)
                    catDrugList.Add(d);
            }

            IComparer<Drug> comparer = new DrugSortingClass();
            catDrugList.Sort(comparer);

            return catDrugList;

        }

        /// <summary>
        /// Returns the internal dictionary itself, not a copy of it.
        /// </summary>
        public Dictionary<DrugCategoryEnum, string> getCategoryNames()
        {
            return categoryList;
        }

        public string getCategoryName(DrugCategoryEnum category)
        {
            return categoryList[category];
        }

        public string getRouteName(AdminTypeEnum route)
        {
            return routeList[route];

        }
    }


    /// <summary>
    /// Groups all concentrations of one drug enum; the one passed to the constructor is both the
    /// default and the first in the list.
    /// </summary>
    public class Drug
    {
        /// <summary>
        /// Sentinel route that getAdminRoutes lists first to mean all routes; Tools.Translate
        /// recognises its key and asks for the ANYROUTE translation.
        /// </summary>
        public const AdminTypeEnum AnyRoute = (AdminTypeEnum) (-1);

        private string name;
		private Concentration defaultConcentration;
        private DrugEnum id;
        private List<Concentration> concentrations = new List<Concentration>();
        private DrugCategoryEnum category;
        private List<string> aliasNames = new List<string>();


        /// <summary>
        /// Adding the default through addConcentration sets its back-reference and makes it
        /// concentrations[0], which getDefaultRoutePicture relies on.
        /// </summary>
        public Drug(DrugEnum drugId_, string name_,Concentration defaultConcentration_, DrugCategoryEnum category_)
        {
            id = drugId_;
            name = name_;
            defaultConcentration = defaultConcentration_;

            addConcentration(defaultConcentration_);

            category = category_;
        }

        public void addConcentration(Concentration concentration)
        {
            // Sets the back-reference before storing it; a concentration added to two drugs points
            // to the last one.
            concentration.setDrug(this);
            concentrations.Add(concentration);
        }


        public string getName()
        {
            return name;
        }

        public string getTranslatedName()
        {
            // The key is "DrugName_" plus the untranslated name; if no translation exists, the
            // result is that key prefixed with "¤".
            return Tools.Translate("DrugName_" + name);
        }

        public List<string> AliasNames
        {
            get { return aliasNames; }
            set { aliasNames = value; }
        }

        public DrugEnum getId()
        {
            return id;
        }

        public FocusPictureTypeEnum getDefaultRoutePicture()
        {
            // Uses the first concentration, which is the default; reading its picture runs init(),
            // so the mapped picture is returned.
            if(concentrations.Count > 0 )
                return concentrations[0].getRoutePicture();
            return FocusPictureTypeEnum.None;
        }

        public Concentration getDefaultConcentration()
        {
            return defaultConcentration;
        }

        /// <summary>
        /// Starts with AnyRoute and then gives one entry per concentration, keeping duplicates. A
        /// drug with two IV concentrations, such as the extra maximum-dose one, lists that route
        /// twice.
        /// </summary>
        public List<AdminTypeEnum> getAdminRoutes()
        {

            List<AdminTypeEnum> tempList = new List<AdminTypeEnum>();
            tempList.Add(AnyRoute);
            foreach (Concentration conc in concentrations)
            {
                tempList.Add(conc.getRoute());
            }
            return tempList;
        }

        /// <summary>
        /// The dictionary serves as a set, so each picture appears once, in the order its first
        /// concentration holds it.
        /// </summary>
        public List<FocusPictureTypeEnum> getRoutePictures()
        {
            List<FocusPictureTypeEnum> tempList = new List<FocusPictureTypeEnum>();
            var routeDic = new Dictionary<FocusPictureTypeEnum, object>();
            foreach (Concentration conc in concentrations)
            {
                if(!routeDic.ContainsKey(conc.getRoutePicture()))
                {
                    tempList.Add(conc.getRoutePicture());
                    routeDic.Add(conc.getRoutePicture(), null);
                }
            }
            return tempList;
        }

        public DrugCategoryEnum getCategory()
        {
            return category;
        }

        /// <summary>
        /// Returns the internal list, so callers adding to it bypass addConcentration and its
        /// back-reference.
        /// </summary>
        public List<Concentration> getConcentrations()
        {
            return concentrations;
        }

        public bool hasRF_ID(string RF_ID_)
        {
            foreach (Concentration c in getConcentrations())
            {
                if (c.getRF_ID().Equals(RF_ID_))
                    return true;
            }
            return false;
        }

        public Concentration getConcentrationFromRF_ID(string RF_ID_)
        {
            foreach (Concentration c in getConcentrations())
            {
                if (c.getRF_ID().Equals(RF_ID_))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Packs drug and alias name to/with [] e.g. Heart Music [Epinephrine]
        /// </summary>
        public static string PackAliasAndDrugName(string drugName, string aliasName)
        {

            // Title-cases each run of word characters, e.g. "HEART music" becomes "Heart Music";
            // digits and underscores count as word characters, so "2ND" becomes "2nd".
            var aliasNameProper = System.Text.RegularExpressions.Regex.Replace(aliasName,
                                        "\\w+",
                                        m =>
                                        {
                                            var value = m.Value;
                                            return Char.ToUpper(value[0]) + value.Substring(1, value.Length - 1).ToLower();
                                        });
                
                            // Replace any square brackets with parantheses before packing
            aliasNameProper = aliasNameProper.Replace('[', '(').Replace(']', ')');

            // For alias "heart music" and drug "Epinephrine" this gives "Heart Music
            // [Epinephrine]", the layout UnpackAliasAndDrugName expects.
            return aliasNameProper + " [" + drugName + "]";
        }

        /// <summary>
        /// Undcoment, e.g. "Heart Music [Epinephrine] to drugName = "Epinephrine" and aliasName = "Heart Music"
        /// </summary>
        public static void UnpackAliasAndDrugName(string drugAliasName, out string drugName, out string aliasName)
        {
            // Uses the first '[' and the first ']'. The alias ends one character before '[' to
            // drop the space that PackAliasAndDrugName inserts. For "Heart Music [Epinephrine]",
            // startIndex is 12 and endIndex is 24, giving the drug Substring(13, 11) =
            // "Epinephrine" and the alias Substring(0, 11) = "Heart Music".
            int startIndex = drugAliasName.IndexOf('[');
            int endIndex = drugAliasName.IndexOf(']');
            if(startIndex >= 0)
            {
                drugName = drugAliasName.Substring(startIndex+1, (endIndex-startIndex-1));
                aliasName = drugAliasName.Substring(0, startIndex-1);
            }
            else
            {
                // With no '[' the whole text is taken as the drug name and the alias is empty.
                drugName = drugAliasName;
                aliasName = "";
            }
        }

        public override string ToString()
        {
            return getTranslatedName();
        }
    }


    /// <summary>
    /// Wraps one administration record and derives from it, on first use, the dose and amount
    /// values, units, increments and display decimals.
    /// </summary>
    public class Concentration
    {
        /// <summary>
        /// Holds the dose side: the record's default, later converted by init() to the
        /// concentration's unit where the units are compatible.
        /// </summary>
        private UnitValue defaultValue;
		private UnitValue maxValue;
        
        private UnitValue concentrationValue;

        /// <summary>
        /// Holds the amount side: the default dose divided by the concentration, or a unitless 1
        /// for fixed doses.
        /// </summary>
        private UnitValue defaultAmount;
            
        private AdminTypeEnum route;
        private FocusPictureTypeEnum routePicture;
        private int amountDecimals;
        private int doseDecimals;
        private double amountIncrement;
        private double doseIncrement;
        private Drug drug;
        /// <summary>
        /// Set by init() when the record has no usable concentration or uses one of the picture
        /// routes listed there; the amount then counts units of a fixed dose.
        /// </summary>
        private bool hasFixedDose;
        private bool multiplyDefValWithConcentration;
        /// <summary>
        /// Set true at the start of init() so later calls, including re-entrant ones, return at
        /// once.
        /// </summary>
        private bool inited;
        private bool defaultAdjustDividend;

        /// <summary>
        /// Stays empty until init() copies the record's RF_ID.
        /// </summary>
        private string RF_ID = "";
        private DrugAdminInfo dInfo;

        bool defaultValueIsRelativeWeight;


        /// <summary>
        /// Only stores the record; nothing is derived until the first getter that calls init().
        /// </summary>
        public Concentration(DrugAdminInfo dInfo_)
        {
            inited = false;
            dInfo = dInfo_;
        }


        /// <summary>
        /// Reads the record directly and does not run init().
        /// </summary>
        public string getDisplayName()
        {
            return DrugListManager.getDrugName(dInfo.drugEnum);
        }

        public bool getDefaultAdjustDividend()
        {
            return defaultAdjustDividend;
        }

        public bool getDefaultValueIsRelativeWeight()
        {
            return defaultValueIsRelativeWeight;
        }

        public bool getHasFixedDose()
        {
            return hasFixedDose;
        }

  
        /// <summary>
        /// Initialisation is lazy and runs once; getters call it first.
        /// </summary>
        private void init()
        {
            if (inited)
                return; 
            // Setting the flag first matters because getAmountFromDose, called near the end of
            // this method, calls init() again and must return immediately.
            inited = true;

            // Changes focusPicture on the record object itself, so every holder of that record
            // sees the mapped picture.
            fixAdminInfo(dInfo);
            
            doseDecimals = dInfo.displayDecimals;

            defaultValue = dInfo.defaultValue;
            maxValue = dInfo.maxValue;
            route = dInfo.adminType;
            routePicture = dInfo.focusPicture;

            RF_ID = dInfo.drugRFID;
            defaultAdjustDividend = true;
            defaultValueIsRelativeWeight = defaultValue.unit.unitIsPrPt();

            // A null or zero concentration, or any of these picture routes, makes the dose fixed.
            hasFixedDose = dInfo.concentration == null || dInfo.concentration.value == 0 ||
                (route == AdminTypeEnum.IntraVenouslyPicture ||
                    route == AdminTypeEnum.DirectVenousPicture ||
                    route == AdminTypeEnum.JVPicture ||
                    route == AdminTypeEnum.JV8Picture ||
                    routePicture == FocusPictureTypeEnum.JVWithMedsPictureActive);

            // For a fixed dose the concentration is the default dose itself, so one amount step
            // equals one default dose. doseIncrement is the default value and amountIncrement is
            // 1.
            if (hasFixedDose)
            {
                defaultAmount = new UnitValue(1, new Unit());
                concentrationValue = defaultValue;

                doseIncrement = concentrationValue.value;
                amountIncrement = 1;
                amountDecimals = 0;
                defaultAdjustDividend = false;

				// Takes the dose decimals from the default's text in the current culture. For 0.25
				// with "." as separator, the separator is at index 1, leaving 2 decimals. Counts
				// outside 1 to 3 leave doseDecimals at zero.
				if(0 == doseDecimals)
				{
					var defValStr = defaultValue.value.ToString();
					var decIndex = defValStr.LastIndexOf(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
					if (decIndex > 0)
					{
						var numDecimal = defValStr.Length - decIndex - 1;
						if (numDecimal > 0 && numDecimal < 4)
						{
							doseDecimals = numDecimal;
						}
					}
				}
            }
            else
            {
                concentrationValue = dInfo.concentration;

                // Multiplies a concentration whose unit unitIsPrPt reports by a UnitValue of 75 in
                // Unit.kgPt; all later steps use the product.
                if (concentrationValue.unit.unitIsPrPt())
                {
                    UnitValue pt = new UnitValue(75, Unit.kgPt);

                    concentrationValue = concentrationValue.mul(pt);
                }

                // A volume default is first given increments in volume terms and then multiplied
                // by the concentration. Default and maximum then hold the dose quantity.
                // doseDecimals follows the rounded power of ten of the resulting increment.
                if (defaultValue.unit.unitIsVolume())
                {
                    defaultAdjustDividend = false;
                    updateDoseIncrement();
                    UnitValue unitValueEqualingDoseIncrement = new UnitValue(doseIncrement, defaultValue.unit);
                    amountIncrement = unitValueEqualingDoseIncrement.mul(concentrationValue).value;
                    doseDecimals = 0;
                    if (amountIncrement > 0)
                    {
                          doseDecimals = -Convert.ToInt32(Math.Log10(amountIncrement));
                    }
                    defaultValue = defaultValue.mul(concentrationValue);
                    maxValue = maxValue.mul(concentrationValue);
                }


                // Strips the time divisor of a rate and, for weight-relative doses, the per-weight
                // divisor from the default's unit. The bare quantity unit can then be compared
                // with the concentration's dividend, and the stripped parts are kept in cptUnit.
                Unit dividend = concentrationValue.unit.dividend();
                Unit defValUnit = defaultValue.unit;
                Unit cptUnit = new Unit();

                if (defValUnit.unitIsRate())
                {
                    cptUnit = cptUnit.div(defValUnit.divisor());
                    defValUnit = defValUnit.dividend();
                }
                

                if (defaultValueIsRelativeWeight)
                {
                    if (cptUnit.unitIsRate())
                        cptUnit = defValUnit.divisor().div(cptUnit).inverted(); 
                    else
                        cptUnit = cptUnit.div(defValUnit.divisor());
                    
                    defValUnit = defValUnit.dividend();
                }

                // Converts only when the units differ but are compatible. Default and maximum move
                // to the concentration's dividend combined with the stripped divisors.
                if (!dividend.isSame(defValUnit) && dividend.compatibleWith(defValUnit))
                {                   
                    UnitValue oneUnitNow = new UnitValue(1, defaultValue.unit);
                    Unit targetUnit = new Unit(dividend);
                    targetUnit = targetUnit.mul(cptUnit);
                    defaultValue.convertTo(targetUnit);
                    maxValue.convertTo(targetUnit);
                    // Shifts the decimals by the conversion's power of ten, taken from one unit so
                    // a default of zero shifts too: mg converted to µg gives log10(1000) = 3,
                    // removing three decimals, and the clamp below keeps the result at zero or more.
                    doseDecimals -= Convert.ToInt32(Math.Log10(oneUnitNow.getConvertedValue(targetUnit)));                    
                }
                multiplyDefValWithConcentration = false;
                if (multiplyDefValWithConcentration)
                {
                    defaultAmount = defaultValue.mul(concentrationValue);
                }
                else
                {
                    // The amount is the default dose divided by the concentration, in whatever
                    // unit that division yields.
                    defaultAmount = defaultValue.div(concentrationValue);
                }

                // Recomputed here because conversion may have changed the default value and
                // doseDecimals.
                updateDoseIncrement();

                if (doseDecimals < 0)
                    doseDecimals = 0;

                // This call re-enters init(), which returns at once because the flag is already
                // set.
                amountIncrement = getAmountFromDose(doseIncrement);
                
                amountDecimals = 0;

                if (amountIncrement > 0)
                {
                    // Gives as many decimals as the increment's negative rounded power of ten.
                    // 0.05 has log10 of about -1.3, rounding to -1, which gives 1 decimal. An
                    // increment of 5 gives -1, which the clamp below raises to 0.
                    amountDecimals = -Convert.ToInt32(Math.Log10(amountIncrement));
                }

                if (amountDecimals < 0)
                    amountDecimals = 0;

            }
        }

        /// <summary>
        /// A nonzero doseDecimals gives 10 to its negative power, e.g. 2 gives 0.01. Otherwise the
        /// step is one power of ten below the default's rounded magnitude: 250 gives magnitude 2
        /// and step 10, 3 gives magnitude 0 and step 0.1. A default of zero or less uses magnitude
        /// 1, giving step 1.
        /// </summary>
        void updateDoseIncrement()
        {
            if (doseDecimals != 0)
            {
                doseIncrement = Math.Pow(10, -doseDecimals);
            }
            else
            {
                int doseMagnitude = 1;
                if (defaultValue.value > 0)
                    doseMagnitude = Convert.ToInt32(Math.Log10(defaultValue.value));
                doseIncrement = Math.Pow(10, doseMagnitude - 1);
            }               
        }




        public void setDrug(Drug drug_)
        {
            drug = drug_;
        }

        public Drug getDrug()
        {
            return drug;
        }

        public AdminTypeEnum getRoute()
        {
            init();
            return route;
        }

        public double getValue()
        {
            init();
            return concentrationValue.value;
        }

        public double getDefaultAmount()
        {
            init();
            return defaultAmount.value;
        }

        public double getDefaultDose()
        {
            init();
            return defaultValue.value;
        }

        /// <summary>
        /// Converts the maximum dose through getAmountFromDose, so fixed doses give the maximum
        /// divided by the default.
        /// </summary>
        public double getMaxAmount()
        {
            init();
            return getAmountFromDose(maxValue.value);
        }

        public double getMaxDose()
        {
            init();
            return maxValue.value;
        }

        public Unit getRateUnit()
        {
            init();
            return defaultValue.unit;
        }

        public string getRateTimeUnitName()
        {
            init();
            return defaultValue.unit.divisor().toString();
        }

        /// <summary>
        /// Converts only defaultValue. maxValue keeps its unit, and later conversions that build
        /// doses from defaultValue.unit read doses in the new unit.
        /// </summary>
        public void convertToUnit(Unit unit)
        {           
            init();
            defaultValue.convertTo(unit);
        }

        /// <summary>
        /// The OralnCIR picture always yields 1. A fixed dose multiplies: a default of 2 and an
        /// amount of 3 give 6.
        /// </summary>
        public double getDoseFromAmount(double amount)
        {
            init();
            if (routePicture != FocusPictureTypeEnum.OralnCIR)
            {
                if (hasFixedDose)
                {
                    return concentrationValue.value * amount;
                }
                else
                {
                    UnitValue amountUnitValue = new UnitValue(amount, defaultAmount.unit);
                    if (multiplyDefValWithConcentration)
                    {
                        return amountUnitValue.div(concentrationValue).getConvertedValue(defaultValue.unit);
                    }
                    else
                    {
                        return amountUnitValue.mul(concentrationValue).getConvertedValue(defaultValue.unit);
                    }
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// A concentration of zero or less returns the dose unchanged. A fixed dose divides: a dose
        /// of 6 with a default of 2 gives 3.
        /// </summary>
        public double getAmountFromDose(double dose)
        {
            init();
            if (concentrationValue.value > 0)
            {
                if (hasFixedDose)
                {
                    return dose / concentrationValue.value;
                }
                else
                {
                    UnitValue doseUnitValue = new UnitValue(dose, defaultValue.unit);
                    if (multiplyDefValWithConcentration)
                    {
                        return doseUnitValue.mul(concentrationValue).getConvertedValue(defaultAmount.unit);
                    }
                    else
                    {
                        return doseUnitValue.div(concentrationValue).getConvertedValue(defaultAmount.unit);
                    }
                }
            }
            else
            {
                return dose;
            }
        }

        /// <summary>
        /// Multiplies the given rate by the concentration, with no unit check here.
        /// </summary>
        public UnitValue GetWeightRateFromVolRate(UnitValue volRate)
        {
            init();
            return volRate.mul(concentrationValue);
        }

        /// <summary>
        /// Divides by the concentration, the reverse of GetWeightRateFromVolRate.
        /// </summary>
        public UnitValue GetVolRateFromWeightRate(UnitValue weightRate)
        {
            init();
            return weightRate.div(concentrationValue);
        }


        public FocusPictureTypeEnum getRoutePicture()
        {
            init();
            return routePicture;
        }

        public string getRF_ID()
        {
            init();
            return RF_ID;
        }

        public override string ToString()
        {
            // The -0.5 shifts rounding so small concentrations get enough decimals: for 0.05,
            // log10 is about -1.3, minus 0.5 gives -1.8, rounding to -2 and showing two decimals;
            // values of 1 or more show none, and so does a value of zero, which has no log10.
            init();
            int concDecimals = concentrationValue.value > 0 ? Convert.ToInt32(Math.Log10(concentrationValue.value) - 0.5) : 0;
            if (concDecimals < 0)
                concDecimals *= -1;
            else
                concDecimals = 0;
            string retVal = concentrationValue.toString(concDecimals);
            return retVal;
        }

        public string getConcentrationUnitDividend()
        {
            init();
            return concentrationValue.unit.dividend().toString();
        }

        public string getConcentrationUnitDivisor()
        {
            init();
            return concentrationValue.unit.divisor().toString();
        }

        public string getConcentrationUnitName()
        {
            init();
            return concentrationValue.unit.toString();
        }

        public string getDoseUnitName()
        {
            init();
            return defaultValue.unit.toString();
        }

        /// <summary>
        /// Builds a unit from every element of the dose unit except the last. With three elements
        /// it keeps the first two; fewer than two elements give an empty string.
        /// </summary>
        public string getCapTotalUnitName()
        {
            init();
            var units = defaultValue.unit.getElementList();
            if (units.Count() < 2)
                return "";
            Unit capTotalUnit = new Unit(units[0]);
            for (int i = 1; i < units.Count() - 1; i++)
            {
                capTotalUnit.addElement(units[i]);
            }
            return capTotalUnit.toString();
        }

        /// <summary>
        /// Always false for fixed doses, whose amount is a unitless count.
        /// </summary>
        public bool amountIsVolume()
        {
            init();
            return !hasFixedDose && defaultAmount.unit.unitIsVolume();
        }

        public bool doseIsVolume()
        {
            init();
            return defaultValue.unit.unitIsVolume();
        }

        /// <summary>
        /// Replaces the default with default times concentration and scales doseIncrement by the
        /// same value ratio. maxValue and the decimal counts stay unchanged.
        /// </summary>
        public void convertVolumeToWeight()
        {
            init();
            UnitValue weightValue = new UnitValue(defaultValue.value, defaultValue.unit);
            weightValue = weightValue.mul(concentrationValue);
            double ratio = weightValue.value / defaultValue.value;
            defaultValue = weightValue;
            doseIncrement *= ratio;
            
        }

        public bool doseIsWeight()
        {
            init();
            return defaultValue.unit.unitIsWeight();
        }

        public bool doseIsUnit()
        {
            init();
            return defaultValue.unit.unitIsUnit();
        }

        public bool doseIsMol()
        {
            init();
            return defaultValue.unit.unitIsMol();
        }

        public string getAmountUnit()
        {
            init();
            return defaultAmount.unit.toString();
        }

        public double getAmountIncrement()
        {
            init();
            return amountIncrement;
        }

        public double getDoseIncrement()
        {
            init();
            return doseIncrement;
        }

        public int getDoseDecimals()
        {
            init();
            return doseDecimals;
        }

        public int getAmountDecimals()
        {
            init();
            return amountDecimals;
        }

        /// <summary>
        /// The unit lists come from the record's unitType through UnitMap, without running init().
        /// </summary>
        public string[] getDrugUnits()
        {
            string[] retVal = UnitMap.Instance.getDrugUnitEnumeration(dInfo.unitType);
            
            return retVal;
        }

        public string[] getConcentrationUnits()
        {
            string[] retVal = UnitMap.Instance.getDrugConcentrationUnitEnumeration(dInfo.unitType);
            return retVal;
        }

        public Unit getUnitFromString(string unitName)
        {        
            return UnitMap.Instance.getUnitFromString(unitName);
        }

        /// <summary>
        /// This method and the three conversions below delegate to the record and do not run
        /// init().
        /// </summary>
        public UnitValue normalizeUnit(UnitValue unitValue)
        {
            return dInfo.normalizeUnit(unitValue);
        }

        public UnitValue denormalizeUnit(double isoWeight, Unit targetUnit)
        {
            return dInfo.denormalizeUnit(isoWeight, targetUnit);
        }

        public UnitValue convertToGramPerKgPerSecond(UnitValue unitValue)
        {
            return dInfo.convertToGramPerKgPerSecond(unitValue);
        }

        public UnitValue convertFromGramPerKgPerSecond(double isoWeight, Unit targetUnit)
        {
            return dInfo.convertFromGramPerKgPerSecond(isoWeight, targetUnit);
        }

        /// <summary>
        /// Collapses picture variants to a base picture, such as all four JV-with-meds gauge
        /// variants to the passive one; any picture not listed is returned unchanged.
        /// </summary>
        private FocusPictureTypeEnum mapPicture(FocusPictureTypeEnum picture)
        {
            switch (picture)
            {
                case FocusPictureTypeEnum.DirectVenousinMedKitPictureActive:
                    return FocusPictureTypeEnum.DirectVenousPicture;
                case FocusPictureTypeEnum.JVWithMedsPicturePassive18G:
                case FocusPictureTypeEnum.JVWithMedsPictureActive18G:
                case FocusPictureTypeEnum.JVWithMedsPicturePassive14G:
                case FocusPictureTypeEnum.JVWithMedsPictureActive14G:
                    return FocusPictureTypeEnum.JVWithMedsPicturePassive;
                case FocusPictureTypeEnum.OralPicture:
                    return FocusPictureTypeEnum.Bosmin_Jelco18GUL;
                default:
                    return picture;
            }
        }
        /// <summary>
        /// Runs from init(); a picture that is still None after mapping becomes
        /// IntraVenouslyPicture and is logged to the console.
        /// </summary>
        private void fixAdminInfo(DrugAdminInfo dInfo)
        {
            dInfo.focusPicture = mapPicture(dInfo.focusPicture);
            
            // If the picture is missing, fall back to a conspicuous default.
            if (dInfo.focusPicture == FocusPictureTypeEnum.None)
            {
                dInfo.focusPicture = FocusPictureTypeEnum.IntraVenouslyPicture;
                Console.WriteLine("Picture missing for drug {0}", dInfo.drugEnum);
            }
        }
    }


    public static class Tools
    {

        /// <summary>
        /// The key is the runtime type name, an underscore and the value's text, e.g.
        /// "AdminTypeEnum_JVPicture".
        /// </summary>
        public static string Translate<T>(T e)
        {
            
            return Translate(e.GetType().Name + "_" + e.ToString());
        }

        public static string Translate(string s)
        {
            string retVal;
			
			// The AnyRoute key gets the ANYROUTE route translation instead of a drug lookup.
			if(s == "AdminTypeEnum_" + Drug.AnyRoute)
			{
				retVal = Translator.TranslateDrugRoute("ANYROUTE",false);
			}
			else
			{
				retVal = Translator.TranslateDrug(s, false);
			}
				
            if (retVal != null)
                return retVal;

            // A missing translation returns the key itself prefixed with "¤", e.g. "¤DrugName_"
            // plus the name.
            return "¤" + s;
        }

    }

}
