using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Zalrevel.DrugFile.Data.ProductInfo
{
    /// <summary>
    /// Other names of the drugs, read from the shipped alias file of a language (drug name=alias lines).
    /// A language with no file has no aliases.
    /// </summary>
    public class DrugAliasList
    {
        private Dictionary<string, List<string>> aliases = new Dictionary<string, List<string>>();

        public static DrugAliasList LoadFromDefaultLocation(string language)
        {
            DrugAliasList list = new DrugAliasList();
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zalrevel.DrugFile.Data.ProductInfo.DrugAliases." + language + ".txt");
            if (stream == null)
                return list;
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                        list.GetAliases(line.Substring(0, split)).Add(line.Substring(split + 1));
                }
            }
            return list;
        }

        public List<string> GetAliases(string drugName)
        {
            if (!aliases.ContainsKey(drugName))
                aliases[drugName] = new List<string>();
            return aliases[drugName];
        }
    }
}
