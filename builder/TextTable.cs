using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// en.dat, read by TextLibrary: u16 count, then count strings written with
    /// writeString(text, true) (u16 length, UTF-16 units). The strings come from data/en.txt by
    /// TextConstants name and sit at the index the constant holds.
    /// </summary>
    public static class TextTable
    {
        public static byte[] build(string pszSource)
        {
            SortedDictionary<string, int> constants = DataFiles.getConstants(typeof(Implode.TextConstants));
            int iCount = 0;
            foreach (int iIndex in constants.Values)
            {
                iCount = System.Math.Max(iCount, iIndex + 1);
            }

            string[] strings = new string[iCount];
            foreach (KeyValuePair<string, string> pair in DataFiles.readPairs(pszSource))
            {
                int iIndex;
                if (!constants.TryGetValue(pair.Key, out iIndex))
                {
                    throw new InvalidDataException(pszSource + ": TextConstants has no " + pair.Key);
                }
                strings[iIndex] = pair.Value;
            }

            ContentFile pFile = ContentFile.createInstance();
            pFile.writeShort((ushort)iCount);
            for (int i = 0; i < iCount; ++i)
            {
                if (strings[i] == null)
                {
                    throw new InvalidDataException(pszSource + ": no text for index " + i);
                }
                pFile.writeString(strings[i], true);
            }
            return pFile.getBytes();
        }
    }
}
