using System.Collections.Generic;
using ELVEVIO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the archive that elvevioResMgr mounts: a 5-byte type header that
    /// elvevio.isValidElvevioFile accepts, one unused byte, the entry count (u16), a refresh value
    /// (u32, ignored by the reader), then one (name hash, info word) pair per entry, then the
    /// entries. Every entry is stored uncompressed (info bit 31 clear, part number 0, bits 0-25 the
    /// offset) as a u32 length followed by the bytes.
    /// </summary>
    public class PakWriter
    {
        private readonly List<string> m_names = new List<string>();
        private readonly Dictionary<uint, byte[]> m_entries = new Dictionary<uint, byte[]>();
        private readonly List<uint> m_order = new List<uint>();

        /// <summary>
        /// Adds an entry under the hash of its file name; two names with one hash are refused,
        /// because the reader fails the whole mount on a duplicate.
        /// </summary>
        public void add(string pszName, byte[] pData)
        {
            uint iHash = elvevioHash.hashValue(pszName);
            if (m_entries.ContainsKey(iHash))
            {
                throw new System.InvalidOperationException("Two archive entries share the hash of " + pszName);
            }
            m_entries.Add(iHash, pData);
            m_order.Add(iHash);
            m_names.Add(pszName);
        }

        public bool contains(string pszName)
        {
            return m_entries.ContainsKey(elvevioHash.hashValue(pszName));
        }

        public IList<string> getNames()
        {
            return m_names;
        }

        public byte[] getBytes()
        {
            ContentFile pFile = ContentFile.createInstance();

            byte[] pHeader = ArchiveHeader.getHeader();
            pFile.writeStream(pHeader, (uint)pHeader.Length);
            // Byte 5 is skipped by the reader, which seeks to 6 for the count.
            while (pFile.getPosition() < 6)
            {
                pFile.writeByte(0);
            }
            pFile.writeShort((ushort)m_order.Count);
            pFile.writeInt(0);

            uint iOffset = pFile.getPosition() + 8u * (uint)m_order.Count;
            foreach (uint iHash in m_order)
            {
                if (iOffset > 0x03FFFFFFu)
                {
                    throw new System.InvalidOperationException("The archive passed the 64 MiB that a 26-bit offset reaches");
                }
                pFile.writeInt(iHash);
                pFile.writeInt(iOffset);
                iOffset += 4u + (uint)m_entries[iHash].Length;
            }

            foreach (uint iHash in m_order)
            {
                byte[] pData = m_entries[iHash];
                pFile.writeInt((uint)pData.Length);
                pFile.writeStream(pData, (uint)pData.Length);
            }

            return pFile.getBytes();
        }
    }
}
