using Implode;

namespace ContentBuilder
{
    /// <summary>
    /// An in-memory FileIO that the builder writes content files into with the game's own
    /// writers (integers high byte first, floats in BitConverter order). The buffer grows as it
    /// is written; getBytes returns what was written so far.
    /// </summary>
    public class ContentFile : FileIO
    {
        private const uint INITIAL_SIZE = 4096;

        private ContentFile()
        {
            m_iLength = INITIAL_SIZE;
            m_pBuffer = new byte[m_iLength];
            m_eType = FileIOType.DATA_STREAM;
        }

        public static ContentFile createInstance()
        {
            return new ContentFile();
        }

        /// <summary>
        /// Makes room for iBytes more bytes at the cursor; the writers call this before they write.
        /// </summary>
        private void reserve(uint iBytes)
        {
            if (m_iByteAt + iBytes <= m_iLength)
            {
                return;
            }
            uint iNewLength = m_iLength * 2;
            while (iNewLength < m_iByteAt + iBytes)
            {
                iNewLength *= 2;
            }
            System.Array.Resize(ref m_pBuffer, (int)iNewLength);
            m_iLength = iNewLength;
        }

        public new void writeByte(byte value) { reserve(1); base.writeByte(value); }
        public new void writeShort(ushort value) { reserve(2); base.writeShort(value); }
        public new void writeInt(uint value) { reserve(4); base.writeInt(value); }
        public new void writeFloat(float value) { reserve(4); base.writeFloat(value); }
        public new void writeBool(bool value) { reserve(1); base.writeBool(value); }

        public new void writeString(string pString)
        {
            writeString(pString, false);
        }

        public new void writeString(string pString, bool bUnicode)
        {
            if (!bUnicode && pString.Length > 255)
            {
                throw new System.ArgumentException("8-bit strings hold at most 255 characters: " + pString);
            }
            reserve((uint)(bUnicode ? 2 + 2 * pString.Length : 1 + pString.Length));
            base.writeString(pString, bUnicode);
        }

        public new void writeStream(byte[] pSrc, uint size)
        {
            reserve(size);
            base.writeStream(pSrc, size);
        }

        public void writeSignedShort(short value) { writeShort((ushort)value); }
        public void writeSignedInt(int value) { writeInt((uint)value); }

        public uint getPosition()
        {
            return m_iByteAt;
        }

        public byte[] getBytes()
        {
            byte[] pBytes = new byte[m_iByteAt];
            System.Array.Copy(m_pBuffer, pBytes, (int)m_iByteAt);
            return pBytes;
        }
    }
}
