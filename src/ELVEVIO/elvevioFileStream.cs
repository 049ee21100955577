/*
 * Opens a packaged game asset as a read-only byte stream and reads big-endian integers and raw
 * blocks from it. createInstance is the only way to build one. It returns null when the asset
 * can't be opened, and also in write mode, because only the read branch opens a stream. On success
 * it records the stream length as the byte size. The positioning methods map onto Stream.Seek and
 * Position. close disposes the stream and clears the field, and the finalizer calls close too.
 */
using ELVEVIO;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace ELVEVIO
{
    public class elvevioFileStream : elvevioStream
    {
        private const int IGLFILESTREAM_RECOMMENDED_BUFSIZE = 512;
  
        protected Stream m_pArchiveFile;
        public enum eAccessMode { MODE_READ, MODE_WRITE };

        private elvevioFileStream()
        {
        }

        /// <summary>
        /// Callers must null-check the result. An exception from TitleContainer.OpenStream is
        /// swallowed, so a missing asset reaches the null test below exactly as MODE_WRITE does.
        /// </summary>
        public static elvevioFileStream createInstance(string pszFilename, eAccessMode eMode)
        {
            elvevioFileStream pInstance = new elvevioFileStream();

            switch (eMode)
            {
                case eAccessMode.MODE_READ:
                    try
                    {
                        pInstance.m_pArchiveFile = TitleContainer.OpenStream(pszFilename);
                    }
                    catch
                    {
                    }
                    break;
                case eAccessMode.MODE_WRITE:
                default:
                    break;
            }

            if (pInstance.m_pArchiveFile == null)
                return null;

            // The length is cast to uint, so this assumes assets smaller than 4 GB.
            pInstance.m_iByteSize = (uint)pInstance.m_pArchiveFile.Length;

            return pInstance;
        }

        public override void skip(uint n)
        {
            // skip moves forward from the current position, while seek below is absolute from the
            // start.
            m_pArchiveFile.Seek((long)n, SeekOrigin.Current);
        }

        public override void reset()
        {
            m_pArchiveFile.Seek(0, SeekOrigin.Begin);
        }

        public override void seek(uint n)
        {
            m_pArchiveFile.Seek((long)n, SeekOrigin.Begin);
        }

        public override int pos()
        {
            return (int)m_pArchiveFile.Position;
        }

        public override void close()
        {
            if (m_pArchiveFile != null)
            {
                m_pArchiveFile.Dispose();
                m_pArchiveFile = null;
            }
        }

        public byte readByte()
        {
            // Stream.ReadByte returns -1 at end of stream, and the unchecked cast turns that into
            // 255.
            return (byte)m_pArchiveFile.ReadByte();
        }

        public ushort readShort()
        {
            ushort usNum = 0;
            // The high byte comes first. Bytes 0x12 then 0x34 give 0x1234.
            usNum |= (ushort)(readByte() << 8);
            usNum |= (ushort)readByte();

            return usNum;
        }

        public uint readInt()
        {
            uint uiNum = 0;
            // The four bytes are read most significant first. 0x01, 0x02, 0x03, 0x04 give
            // 0x01020304.
            uiNum |= ((uint)readByte()) << 24;
            uiNum |= ((uint)readByte()) << 16;
            uiNum |= ((uint)readByte()) << 8;
            uiNum |= (uint)readByte();

            return uiNum;
        }

        public void readBuffer(byte[] pDstBuf, uint iByteSize)
        {
            // A null buffer or a zero size reads nothing and leaves the position unchanged.
            if (pDstBuf == null || iByteSize == 0)
                return;

            // Reads up to iByteSize bytes into the start of pDstBuf. The count Read returns is not
            // checked here.
            m_pArchiveFile.Read(pDstBuf, 0, (int)iByteSize);
        }

        ~elvevioFileStream()
        {
            close();
        }
    }
}
