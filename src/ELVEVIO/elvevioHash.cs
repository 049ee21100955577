/*
 * Folds a string's characters into a 32-bit unsigned hash. An empty string gives 0, and null
 * throws on Length.
 */
namespace ELVEVIO
{
    class elvevioHash
    {
        private const int ELVEVIO_ASCII_HASH_SHIFT = 6;

        public static uint hashValue(string pszStr)
        {
            int nLength = pszStr.Length;
            uint uHash = 0u;
            for (int i = 0; i < nLength; i++)
            {
                // Bits shifted past 32 are dropped, so "ab" gives 97, then 97 ^ 6208 ^ 98 = 6211.
                uHash = ((uHash & 4294967295u) ^ uHash << 6 ^ (uint)(pszStr[i]));
            }
            return uHash;
        }
    };
}
