using System;

namespace Implode
{
    /// <summary>
    /// A FileIO whose stored file carries a checksum, used for the save game. On disk the file is
    /// the data bytes followed by a u32 big-endian CRC-32 (GenerateCRC32) of those data bytes.
    /// Reading checks the CRC: a file that is too short or whose CRC does not match is treated
    /// like a missing one (createInstance returns null). Reads and writes otherwise work as in
    /// FileIO, and getLength gives the data length without the CRC.
    /// </summary>
    public class SecureFileIO : FileIO
    {
        /// <summary>
        /// Size of the CRC stored after the data.
        /// </summary>
        private const uint CRC_SIZE = 4;

        /// <summary>
        /// CRC-32 table for the reflected polynomial 0xEDB88320, built on first use.
        /// </summary>
        private static uint[] g_pCRCTable;

        // Used to create a file object for reading from the device.
        public static new SecureFileIO createInstance(string filename)
        {
            FileIO pStored = FileIO.createInstance(filename);
            if (pStored == null)
            {
                return null;
            }

            uint iStoredLength = pStored.getLength();
            if (iStoredLength < CRC_SIZE)
            {
                return null;
            }

            SecureFileIO file = new SecureFileIO();
            file.m_pFilename = filename;
            file.m_pBuffer = new byte[iStoredLength];
            pStored.readStream(file.m_pBuffer, iStoredLength);
            file.m_iLength = iStoredLength - CRC_SIZE;

            // The CRC follows the data; it is read, then the cursor goes back to the start.
            file.m_iByteAt = file.m_iLength;
            uint iStoredCRC = file.readInt();
            file.reset();

            if (iStoredCRC != GenerateCRC32(file.m_pBuffer, file.m_iLength))
            {
                return null;
            }

            file.m_eType = FileIOType.READ;
            return file;
        }

        // Used to create a file object for writing the device. iLength counts the data only;
        // close adds the CRC.
        public static new SecureFileIO createInstance(uint iLength, string filename)
        {
            SecureFileIO file = new SecureFileIO();

            file.m_iLength = iLength;
            file.m_pBuffer = new byte[file.m_iLength];
            file.m_pFilename = filename;
            file.m_eType = FileIOType.WRITE;

            return file;
        }

        /// <summary>
        /// A file opened for writing is stored as its data followed by the data's CRC; the result
        /// is FileIO.close's. Other files are left alone and give FILEIO_OK.
        /// </summary>
        public static int close(SecureFileIO pFile)
        {
            if (pFile.m_eType != FileIOType.WRITE)
            {
                return (int)eFileIOReturnCode.FILEIO_OK;
            }

            FileIO pStored = FileIO.createInstance(pFile.m_iLength + CRC_SIZE, pFile.m_pFilename);
            pStored.writeStream(pFile.m_pBuffer, pFile.m_iLength);
            pStored.writeInt(GenerateCRC32(pFile.m_pBuffer, pFile.m_iLength));

            return FileIO.close(pStored);
        }

        /// <summary>
        /// Standard CRC-32 (as in zip and PNG: reflected polynomial 0xEDB88320, start value
        /// 0xFFFFFFFF, result inverted) over data[0..length-1]. "123456789" gives 0xCBF43926.
        /// </summary>
        public static uint GenerateCRC32(byte[] data, uint length)
        {
            if (g_pCRCTable == null)
            {
                uint[] pTable = new uint[256];
                for (uint n = 0; n < 256; ++n)
                {
                    uint c = n;
                    for (int k = 0; k < 8; ++k)
                    {
                        c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
                    }
                    pTable[n] = c;
                }
                g_pCRCTable = pTable;
            }

            uint crc = 0xFFFFFFFFu;
            for (uint i = 0; i < length; ++i)
            {
                crc = g_pCRCTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }

            return crc ^ 0xFFFFFFFFu;
        }

        protected SecureFileIO()
        {
        }
    }
}
