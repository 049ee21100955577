using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// gameui.dat, read by EngineManager.SetupLong with elvevioInputStream: u32 count, then count
    /// u32 layout hashes; getUiConfigFilename(i) returns entry i. data/gameui.txt gives
    /// "INDEX = Layout" lines (Layout.cfg is the entry; "#" starts a comment); unlisted indices hold 0, which
    /// getUiConfigFilename's callers treat as "no layout".
    /// </summary>
    public static class UiList
    {
        public static SortedDictionary<int, string> read(string pszSource)
        {
            SortedDictionary<int, string> entries = new SortedDictionary<int, string>();
            foreach (KeyValuePair<string, string> pair in DataFiles.readPairs(pszSource))
            {
                int iIndex;
                if (!int.TryParse(pair.Key, out iIndex) || iIndex < 0)
                {
                    throw new InvalidDataException(pszSource + ": not an index: " + pair.Key);
                }
                // A '#' starts a comment after the name.
                string name = pair.Value.Split('#')[0].Trim();
                entries.Add(iIndex, name);
            }
            return entries;
        }

        public static byte[] build(SortedDictionary<int, string> entries)
        {
            int iCount = 0;
            foreach (int iIndex in entries.Keys)
            {
                iCount = System.Math.Max(iCount, iIndex + 1);
            }
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeInt((uint)iCount);
            for (int i = 0; i < iCount; ++i)
            {
                string name;
                pFile.writeInt(entries.TryGetValue(i, out name) ? ELVEVIO.elvevioHash.hashValue(name + ".cfg") : 0);
            }
            return pFile.getBytes();
        }
    }
}
