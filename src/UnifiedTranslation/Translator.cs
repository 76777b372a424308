/*
 * Maps drug and route keys to English texts, loading the whole table from an embedded resource on
 * the first lookup and keeping it for the rest of the process; route keys use the same table as
 * drug keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnifiedTranslation
{
    /// <summary>
    /// Looks texts up in the shipped English table (key=text lines); a key with no text gives null.
    /// </summary>
    public static class Translator
    {
        private static Dictionary<string, string> texts;

        public static string TranslateDrug(string key, bool keyWhenMissing)
        {
            // Loaded only once; every later call reuses the same dictionary.
            if (texts == null)
                texts = readTable();
            if (texts.TryGetValue(key, out string text))
                return text;
            return keyWhenMissing ? key : null;
        }

        public static string TranslateDrugRoute(string key, bool keyWhenMissing)
        {
            return TranslateDrug(key, keyWhenMissing);
        }

        private static Dictionary<string, string> readTable()
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("UnifiedTranslation.Texts.en.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Splitting at the first '=' lets a text itself contain '='; a line with no
                    // '=', or one that starts with '=', is skipped, and a repeated key keeps its
                    // last text.
                    int split = line.IndexOf('=');
                    if (split > 0)
                        table[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return table;
        }
    }
}
