/*
 * Loads drug descriptions and drug administration entries from an XML resource embedded in this
 * assembly into two static collections, then answers lookups on them by DrugEnum. The first read
 * of Instance builds the singleton and runs Init. Init fills infoList first, then builds
 * defaultAdminList through insertAdminInfo, then copies edition and demo flags from the admin
 * entries back onto the drug entries. All the static getters read those static fields, so Instance
 * must have been read once before any of them is called; until then infoList is null and
 * getDrugInformation throws. Unknown drugs are logged and answered with an empty string, null or
 * false, except by getDrugCategory, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Zalrevel.DrugFileLib;
using Zalrevel.DrugFileLib.Enumerations;
using UtilLib;

namespace DrugLib
{
    /// <summary>
    /// Manages multiple DrugInformations. Singleton
    /// </summary>
    public class DrugListManager
    {
        /// <summary>
        /// Set only while the constructor runs, so any Init call made during construction returns
        /// at once; the real Init call comes after the flag is cleared.
        /// </summary>
        private static bool isInitializing = false;

        static DrugListManager instance = null;
        public static DrugListManager Instance
        {
            get
            {
                if (instance == null)
                {
                    isInitializing = true;
                    instance = new DrugListManager();
                    isInitializing = false;
                    // instance is assigned before Init runs, so a read of Instance from inside
                    // Init gets the partly filled object instead of starting a second load.
                    instance.Init();
                }
                return instance;
            }
        }
        
        private static Dictionary<DrugEnum, DrugInformation> infoList = null;
        private static List<DrugAdminInfo> defaultAdminList = null;

        /// <summary>
        /// Builds a UnitValue from an XML unit value. Null input, or a unit with no elements, gives
        /// null. Otherwise the value is copied and each XML element is wrapped in a UnitElement,
        /// which keeps that XML element and reads and writes through to it.
        /// </summary>
        private static UnitValue copyUnitValue(UnitValueType sUnitValue)
        {
            // Copy gramPrMol
            if(sUnitValue != null && sUnitValue.Unit.UnitElementCol.Count > 0)
            {
                UnitValue unitValue = new UnitValue();
                unitValue.value = sUnitValue.Value;
                unitValue.unit = new Unit();
                foreach (UnitElementType sUnitElement in sUnitValue.Unit.UnitElementCol)
                {
                    UnitElement unitElement = new UnitElement(sUnitElement);
                    unitValue.unit.addElement(unitElement);
                }
                return unitValue;
            }
            return null;
        }

        /// <summary>
        /// Overload this, if you need to add a data structure to this singleton
        /// </summary>
        private void Init()
        {
            if (isInitializing)
                return; // Avoid circular dependancy

            if(infoList == null)
                infoList = new Dictionary<DrugEnum, DrugInformation>();

            Zalrevel.DrugFileLib.DrugLib library = new Zalrevel.DrugFileLib.DrugLib();
            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DrugLib.Data.DrugLibFile.xml"))
                library.FromXmlStream(stream); // Read all data
            
            // Drug entries must be loaded before admin entries, because insertAdminInfo looks each
            // drug up through getDrugName; with an empty infoList every admin entry would be
            // logged as not initialized.
            if (library.DrugInfos != null)
                foreach (DrugInfoType xmlDrugInfo in library.DrugInfos.DrugInfoCol)
                {
                    DrugInformation info = new DrugInformation(xmlDrugInfo);
                    // A second drug entry with the same DrugId replaces the first, since the
                    // indexer overwrites.
                    infoList[xmlDrugInfo.DrugId] = info;

                    info.gramPrMol = copyUnitValue(xmlDrugInfo.GramPrMol);

                }

            
            if(defaultAdminList == null)
                defaultAdminList = new List<DrugAdminInfo>();


            if (library.DrugAdminInfos != null)
                foreach (DrugAdminInfoType sDai in library.DrugAdminInfos.DrugAdminInfoCol)
                {
                    // The copied MaxValue goes to the constructor, while concentration and default
                    // value are set afterwards; each is null when the XML gives no unit elements.
                    DrugAdminInfo dai = new DrugAdminInfo(sDai, copyUnitValue(sDai.MaxValue));
                    dai.concentration = copyUnitValue(sDai.Concentration);
                    dai.defaultValue = copyUnitValue(sDai.DefaultValue);
                    
                    // Entries outside the current edition, and entries that repeat a drug's route,
                    // are dropped here, so defaultAdminList can hold fewer entries than the XML.
                    insertAdminInfo(this, ref defaultAdminList, dai);
                }

            // Each admin entry writes its drug's flags, so when a drug has several entries the
            // last one in list order decides inEdition and inDemo.
            foreach (DrugAdminInfo dai in defaultAdminList)
            {
                // An admin entry naming a drug that has no drug info is skipped; insertAdminInfo
                // has logged it.
                DrugInformation info;
                if (!infoList.TryGetValue(dai.drugEnum, out info))
                    continue;
                info.inEdition = DrugConfiguration.getIsDrugInCurrentEdition(dai.edition);
                info.inDemo = dai.inDemo;
            }
        }

        /// <summary>
        /// Returns the shared list itself, so changes made by a caller are seen by every later
        /// lookup.
        /// </summary>
        public static List<DrugAdminInfo> getDefaultAdminList()
        { return defaultAdminList; }
        
        /// <summary>
        /// An empty string marks an unknown drug; insertAdminInfo relies on this to detect admin
        /// entries whose drug is not defined.
        /// </summary>
        public static string getDrugName(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return string.Empty;
            return info.displayName;
        }

        public static UnitValue gramPrMol(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return null;
            return info.gramPrMol;
        }

        public static string getVariableConcentrationName(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return string.Empty;
            return info.variableConcentration;
        }
        
        public static string getVariableConcentrationNebulizerName(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return string.Empty;
            return info.variableConcentrationNebulizer;
        }
        
        public static bool getConvertVolumeToAmount(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return false;
            return info.convertVolumeToAmount;
        }

        public static string getVariableBase(DrugEnum drug)
        {
            DrugInformation info = getDrugInformation(drug);
            if(info == null) return string.Empty;
            return info.variableBase;
        }

        /// <summary>
        /// Logs and returns null for an unknown drug; each getter around it turns that null into
        /// its own default.
        /// </summary>
        public static DrugInformation getDrugInformation(DrugEnum drug)
        {
            if(infoList.ContainsKey(drug)) return infoList[drug];
            LogStream.Log(string.Format(Util._("Drug \"{0}\" was not found!"), drug));
            return null;
        }

        /// <summary>
        /// Unlike the other getters, this one treats an unknown drug as an error and throws instead
        /// of returning a default.
        /// </summary>
        public static DrugCategoryEnum getDrugCategory(DrugEnum drug)
        {
            DrugInformation info = DrugListManager.getDrugInformation(drug);
            if(info == null)
                throw new Exception(string.Format(Util._("DrugInformation for \"{0}\" not defined."), drug));
            return info.cat;
        }

        public static bool getAvailableInEdition(DrugEnum drug)
        { 
            DrugInformation info = DrugListManager.getDrugInformation(drug);
            if(info == null)
                return false;
            return info.inEdition;
        }

        public static bool getAvailableInDemo(DrugEnum drug)
        {
            DrugInformation info = DrugListManager.getDrugInformation(drug);
            if(info == null)
                return false;
            return info.inDemo;
        }
        
        public static bool drugHasAdminstration(List<DrugAdminInfo> defaultAdminList_, DrugEnum drugEnum, AdminTypeEnum adminType)
        {
            return findDrugAdminInfo(defaultAdminList_, drugEnum, adminType) != null;
        }

        /// <summary>
        /// Linear search that returns the first entry matching both drug and route, or null when
        /// none matches; a null list throws.
        /// </summary>
        public static DrugAdminInfo findDrugAdminInfo(List<DrugAdminInfo> defaultAdminList_, DrugEnum drugEnum, AdminTypeEnum adminType)
        {
            foreach(DrugAdminInfo dai in defaultAdminList_)
            {
                if(dai.drugEnum == drugEnum && dai.adminType == adminType)
                    return dai;
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order. An entry outside the current edition is dropped silently. A
        /// non-empty RFID already used by another entry is only logged, and the entry is still
        /// added. A drug with no name in infoList is only logged. A drug that already has this
        /// route is logged and dropped. Venous and intraosseous infusion count as one route here,
        /// so if drug X already has a venous infusion entry, an intraosseous one for X is rejected.
        /// </summary>
        public static void insertAdminInfo(DrugListManager drugListManager, ref List<DrugAdminInfo> list, DrugAdminInfo dai)
        {
            if (!DrugConfiguration.getIsDrugInCurrentEdition(dai.edition)) // We do not want to have drug adminstations that are not in edition
                return;
            
            if(!string.IsNullOrEmpty(dai.drugRFID)) // Do not check empty rfid
            {
                // Check for dublicates... but need to copy, as the list will be changed (see mcbPulmicort...)
                List<DrugAdminInfo> oldList = new List<DrugAdminInfo>();
                oldList.AddRange(list);
                
                foreach(DrugAdminInfo existingDai in oldList)
                {
                    if(existingDai.drugRFID == dai.drugRFID) // no == overload, as it comes from string
                        LogStream.Log(string.Format(Util._("Duplicate RFID code for Drug \"{0}\" \"{1}\" \"{2}\" Same as \"{3}\" \"{4}\""),
                            getDrugName(dai.drugEnum), dai.drugRFID, dai.adminType, getDrugName(existingDai.drugEnum), existingDai.adminType));
                }
            }

            if (string.IsNullOrEmpty(getDrugName(dai.drugEnum)))
                LogStream.Log(string.Format(Util._("The drug {0} is used, but not initialized."), dai.drugEnum)); // Check for drugs not defined in drug library

            DrugAdminInfo existingDrugAdmin = findDrugAdminInfo(list, dai.drugEnum, dai.adminType);
            
            // MCBVDA45_EspMDI-362
            // We might be trying to insert an infusion after the intraosseous drug was defined
            if (existingDrugAdmin == null)
            {
                if (dai.adminType == AdminTypeEnum.AdministerationIntraosseousInfusion)
                    existingDrugAdmin = findDrugAdminInfo(list, dai.drugEnum, AdminTypeEnum.AdministerationVenousInfusion);
                else if (dai.adminType == AdminTypeEnum.AdministerationVenousInfusion)
                    existingDrugAdmin = findDrugAdminInfo(list, dai.drugEnum, AdminTypeEnum.AdministerationIntraosseousInfusion);
            }

            if (existingDrugAdmin != null)
            {
                LogStream.Log(string.Format(Util._("The adminroute \"{0}\" is repeated for the drug: \"{1}\""), dai.adminType, getDrugName(dai.drugEnum)));
                return;
            }
            
            list.Add(dai);
        }

        /// <summary>
        /// We have a special bunch of DrugEnums for Custom drugs. This simplifies code
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static DrugEnum findCustomDrugEnumByNumber(int number)
        {
            // Maps 1 to CustomDrug1 through 4 to CustomDrug4; any other number, such as 0 or 5,
            // throws a plain Exception.
            if (number > 0 && number < 5)
            {
                switch (number)// For future compability
                {
                    case 1:
                        return DrugEnum.CustomDrug1;
                    case 2:
                        return DrugEnum.CustomDrug2;
                    case 3:
                        return DrugEnum.CustomDrug3;
                    case 4:
                        return DrugEnum.CustomDrug4;
                }
            }
            throw new Exception();
        }
    }
}
