using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Reads the builder's text sources in data/: '#' starts a comment line, blank lines are
    /// skipped.
    /// </summary>
    public static class DataFiles
    {
        public static string getDataFolder()
        {
            return Path.Combine(System.AppContext.BaseDirectory, "data");
        }

        public static string getPath(string pszName)
        {
            return Path.Combine(getDataFolder(), pszName);
        }

        /// <summary>
        /// Returns (line number, text) for each line that is neither blank nor a comment.
        /// </summary>
        public static List<KeyValuePair<int, string>> readLines(string pszName)
        {
            List<KeyValuePair<int, string>> lines = new List<KeyValuePair<int, string>>();
            string[] all = File.ReadAllLines(getPath(pszName));
            for (int i = 0; i < all.Length; ++i)
            {
                string line = all[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                lines.Add(new KeyValuePair<int, string>(i + 1, line));
            }
            return lines;
        }

        /// <summary>
        /// Reads NAME = value lines in file order; a repeated name is an error.
        /// </summary>
        public static List<KeyValuePair<string, string>> readPairs(string pszName)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            HashSet<string> seen = new HashSet<string>();
            foreach (KeyValuePair<int, string> line in readLines(pszName))
            {
                int iAt = line.Value.IndexOf('=');
                if (iAt < 0)
                {
                    throw new InvalidDataException(pszName + ":" + line.Key + ": expected NAME = value");
                }
                string key = line.Value.Substring(0, iAt).Trim();
                string value = line.Value.Substring(iAt + 1).Trim();
                if (!seen.Add(key))
                {
                    throw new InvalidDataException(pszName + ":" + line.Key + ": " + key + " is given twice");
                }
                pairs.Add(new KeyValuePair<string, string>(key, value));
            }
            return pairs;
        }

        /// <summary>
        /// The public constant fields of a linked constants class (TextConstants, AudioConstants,
        /// AnimationConstants) as name and value.
        /// </summary>
        public static SortedDictionary<string, int> getConstants(System.Type type)
        {
            SortedDictionary<string, int> constants = new SortedDictionary<string, int>();
            foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (field.IsLiteral)
                {
                    constants.Add(field.Name, System.Convert.ToInt32(field.GetRawConstantValue()));
                }
            }
            return constants;
        }
    }
}
