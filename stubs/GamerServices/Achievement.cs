// Stand-in for XNA's Gamer Services (Xbox LIVE): one awarded achievement.
using System;
using System.IO;
using System.IO.Compression;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// An awarded key. The stand-in has no achievement titles, texts or points: the name is the
    /// key, the texts are empty, the score is 0, and the picture is blank.
    /// </summary>
    public class Achievement
    {
        private const int BLANK_PICTURE_SIZE = 64;

        private static byte[] g_pBlankPicture = createBlankPicture();

        private string m_sKey;

        internal Achievement(string sKey)
        {
            m_sKey = sKey;
        }

        public string Key
        {
            get { return m_sKey; }
        }

        public string Name
        {
            get { return m_sKey; }
        }

        public string Description
        {
            get { return ""; }
        }

        public string HowToEarn
        {
            get { return ""; }
        }

        public int GamerScore
        {
            get { return 0; }
        }

        /// <summary>
        /// Only awarded keys are kept, so every achievement here is earned.
        /// </summary>
        public bool IsEarned
        {
            get { return true; }
        }

        /// <summary>
        /// A new stream over a 64x64 fully transparent PNG, readable by Texture2D.FromStream. The
        /// caller disposes it.
        /// </summary>
        public Stream GetPicture()
        {
            return new MemoryStream(g_pBlankPicture, false);
        }

        /// <summary>
        /// Builds the PNG: signature, IHDR (8-bit RGBA), one IDAT of zlib-packed rows (filter
        /// byte 0 then zeroed pixels), IEND.
        /// </summary>
        private static byte[] createBlankPicture()
        {
            byte[] pRows = new byte[BLANK_PICTURE_SIZE * (1 + BLANK_PICTURE_SIZE * 4)];
            MemoryStream pPacked = new MemoryStream();
            using (ZLibStream pZlib = new ZLibStream(pPacked, CompressionLevel.Optimal, true))
            {
                pZlib.Write(pRows, 0, pRows.Length);
            }

            byte[] pHeader = new byte[13];
            writeBigEndian(pHeader, 0, BLANK_PICTURE_SIZE);
            writeBigEndian(pHeader, 4, BLANK_PICTURE_SIZE);
            pHeader[8] = 8;
            pHeader[9] = 6;

            MemoryStream pPng = new MemoryStream();
            pPng.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            writeChunk(pPng, "IHDR", pHeader);
            writeChunk(pPng, "IDAT", pPacked.ToArray());
            writeChunk(pPng, "IEND", new byte[0]);
            return pPng.ToArray();
        }

        /// <summary>
        /// Length, type, data, then the CRC-32 of type and data.
        /// </summary>
        private static void writeChunk(MemoryStream pPng, string sType, byte[] pData)
        {
            byte[] pTypeAndData = new byte[4 + pData.Length];
            for (int i = 0; i < 4; ++i)
            {
                pTypeAndData[i] = (byte)sType[i];
            }
            Array.Copy(pData, 0, pTypeAndData, 4, pData.Length);

            byte[] pWord = new byte[4];
            writeBigEndian(pWord, 0, pData.Length);
            pPng.Write(pWord, 0, 4);
            pPng.Write(pTypeAndData, 0, pTypeAndData.Length);

            uint uiCrc = 0xFFFFFFFF;
            for (int i = 0; i < pTypeAndData.Length; ++i)
            {
                uiCrc ^= pTypeAndData[i];
                for (int iBit = 0; iBit < 8; ++iBit)
                {
                    uiCrc = (uiCrc & 1) != 0 ? (uiCrc >> 1) ^ 0xEDB88320 : uiCrc >> 1;
                }
            }
            writeBigEndian(pWord, 0, (int)(uiCrc ^ 0xFFFFFFFF));
            pPng.Write(pWord, 0, 4);
        }

        private static void writeBigEndian(byte[] pBuffer, int iOffset, int iValue)
        {
            pBuffer[iOffset] = (byte)(iValue >> 24);
            pBuffer[iOffset + 1] = (byte)(iValue >> 16);
            pBuffer[iOffset + 2] = (byte)(iValue >> 8);
            pBuffer[iOffset + 3] = (byte)iValue;
        }
    }
}
