/*
 * Turns raw RGBA pixels into PNG bytes. encode puts a filter byte of 0 (None) before each row and
 * deflates the rows into one zlib stream. It then writes the signature and the IHDR, IDAT and IEND
 * chunks. writeChunk frames each chunk as a length, a type, the data and a CRC-32, using putInt
 * for big-endian words and crc32 for the checksum.
 */
using System.IO;
using System.IO.Compression;

namespace ContentBuilder
{
    /// <summary>
    /// Encodes an RGBA image as a PNG (8 bits per channel, no filtering), which
    /// Texture2D.FromStream reads.
    /// </summary>
    public static class PngWriter
    {
        /// <summary>
        /// Filled on the first crc32 call and kept for every later chunk.
        /// </summary>
        private static uint[] s_crcTable;

        /// <summary>
        /// pRgba holds iWidth * iHeight pixels, row by row from the top, 4 bytes each.
        /// </summary>
        public static byte[] encode(int iWidth, int iHeight, byte[] pRgba)
        {
            MemoryStream pRaw = new MemoryStream();
            for (int y = 0; y < iHeight; ++y)
            {
                // Filter byte 0 means the row's bytes follow unchanged, so a 128-pixel row becomes
                // 1 + 512 bytes.
                pRaw.WriteByte(0);
                pRaw.Write(pRgba, y * iWidth * 4, iWidth * 4);
            }

            MemoryStream pPacked = new MemoryStream();
            // leaveOpen true keeps pPacked readable after disposal, which is what flushes the last
            // deflate block.
            using (ZLibStream pZip = new ZLibStream(pPacked, CompressionLevel.Optimal, true))
            {
                // Copying starts from the current position, which the row writes left at the end.
                pRaw.Position = 0;
                pRaw.CopyTo(pZip);
            }

            MemoryStream pOut = new MemoryStream();
            pOut.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            byte[] pHeader = new byte[13];
            putInt(pHeader, 0, (uint)iWidth);
            putInt(pHeader, 4, (uint)iHeight);
            pHeader[8] = 8;     // bit depth
            pHeader[9] = 6;     // colour type: RGBA
            pHeader[10] = 0;    // deflate
            pHeader[11] = 0;    // adaptive filtering
            pHeader[12] = 0;    // no interlace
            writeChunk(pOut, "IHDR", pHeader);
            writeChunk(pOut, "IDAT", pPacked.ToArray());
            writeChunk(pOut, "IEND", new byte[0]);
            return pOut.ToArray();
        }

        private static void writeChunk(Stream pOut, string pszType, byte[] pData)
        {
            byte[] pWord = new byte[4];
            putInt(pWord, 0, (uint)pData.Length);
            pOut.Write(pWord, 0, 4);

            // The CRC covers the type and the data but not the length, so both go into one buffer.
            byte[] pTypeAndData = new byte[4 + pData.Length];
            for (int i = 0; i < 4; ++i)
            {
                pTypeAndData[i] = (byte)pszType[i];
            }
            System.Array.Copy(pData, 0, pTypeAndData, 4, pData.Length);
            pOut.Write(pTypeAndData, 0, pTypeAndData.Length);

            putInt(pWord, 0, crc32(pTypeAndData));
            pOut.Write(pWord, 0, 4);
        }

        /// <summary>
        /// PNG stores every integer big-endian, most significant byte first.
        /// </summary>
        private static void putInt(byte[] pDest, int iAt, uint iValue)
        {
            pDest[iAt] = (byte)(iValue >> 24);
            pDest[iAt + 1] = (byte)(iValue >> 16);
            pDest[iAt + 2] = (byte)(iValue >> 8);
            pDest[iAt + 3] = (byte)iValue;
        }

        private static uint crc32(byte[] pData)
        {
            if (s_crcTable == null)
            {
                s_crcTable = new uint[256];
                for (uint n = 0; n < 256; ++n)
                {
                    uint c = n;
                    for (int k = 0; k < 8; ++k)
                    {
                        // 0xEDB88320 is the reflected CRC-32 polynomial that PNG uses.
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    s_crcTable[n] = c;
                }
            }
            // CRC-32 starts from all ones and inverts the result.
            uint iCrc = 0xFFFFFFFFu;
            foreach (byte b in pData)
            {
                iCrc = s_crcTable[(iCrc ^ b) & 0xFF] ^ (iCrc >> 8);
            }
            return iCrc ^ 0xFFFFFFFFu;
        }
    }
}
