namespace ELVEVIO
{
    using System.Collections.Generic;

    /// <summary>
    /// Resource manager
    /// </summary>
    class elvevioResMgr
    {
        #region members

        /// <summary>
        /// Single shared instance, created on first use by getResMgrPtr; the constructor is private
        /// so no other instance can exist.
        /// </summary>
        private static elvevioResMgr g_pResMgr;

        /// <summary>
        /// Hash of the path of the archive whose table is loaded in m_pFat; zero means nothing is
        /// mounted.
        /// </summary>
        private uint m_currArchive;
        /// <summary>
        /// File table of the mounted archive, mapping a file-name hash to its packed info word.
        /// </summary>
        Dictionary<uint, uint> m_pFat;

        #endregion

        #region public methods

        public static elvevioResMgr getResMgrPtr()
        {
            if (g_pResMgr == null)
            {
                g_pResMgr = new elvevioResMgr();
            }
            return g_pResMgr;
        }

        /// <summary>
        /// Opens "Content\\&lt;name&gt;.pak", mounts its table and reads the file with the given
        /// hash. Returns null for a null or empty name, a missing or invalid archive, or an unknown
        /// hash.
        /// </summary>
        public byte[] readFile(uint iFileHash, string pszArchive)
        {
            if (pszArchive == null || pszArchive.Length == 0)
            {
                return null;
            }

            byte[] data = null;
            uint iFileInfo = 0;
            uint iArcNo = 0;

            string path = string.Format("{0}.pak", pszArchive);
            elvevioFileStream pArcFileStream = elvevioFileStream.createInstance("Content\\" + path, elvevioFileStream.eAccessMode.MODE_READ);

            if (pArcFileStream == null)
            {
                return null;
            }

            if (!mount(pArcFileStream, path))
            {
                pArcFileStream.close();
                return null;
            }

            // The table always comes from the base archive, even when the data sits in a numbered
            // part archive.
            if (m_pFat.TryGetValue(iFileHash, out iFileInfo))
            {
                // Bits 26-30 select the part archive: 0 is the base file and 3 opens
                // "<name>3.pak". Bit 31 is the storage flag and bits 0-25 are the offset.
                iArcNo = (iFileInfo >> 26) & 0x1F;

                if (iArcNo == 0)
                {
                    data = readFileFromCurrArchive(pArcFileStream, iFileInfo);
                }
                else
                {
                    // The base stream is closed before the part archive is opened. The mounted
                    // table stays valid because mount keys on the base path.
                    pArcFileStream.close();
                    path = string.Format("{0}{1}.pak", pszArchive, iArcNo);
                    pArcFileStream = elvevioFileStream.createInstance("Content\\" + path, elvevioFileStream.eAccessMode.MODE_READ);

                    if (pArcFileStream == null)
                    {
                        // The base stream is already closed here, so returning without another
                        // close is correct.
                        return null;
                    }

                    data = readFileFromCurrArchive(pArcFileStream, iFileInfo);
                }

            }

            pArcFileStream.close();

            return data;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Seeks to the entry and reads a 32-bit length followed by that many bytes. Compressed
        /// entries also store the unpacked size after the length.
        /// </summary>
        byte[] readFileFromCurrArchive(elvevioFileStream pArcFileStream, uint iFileInfo)
        {
            byte[] pUncompressedData = null;
            byte[] pData = null;

            uint iDataLength = 0;
            uint iUnpackedSize = 0;
            uint iStoreMethod = 0;
            uint iFileOffs = 0;

            iStoreMethod = (iFileInfo >> 31) & 0x1;
            // The 26-bit offset limits entries to the first 64 MiB (0x03FFFFFF) of an archive.
            iFileOffs = (iFileInfo & 0x03FFFFFF);

            pArcFileStream.seek(iFileOffs);

            if (iStoreMethod == 1)
            {
                //compressed file
                
                iDataLength = pArcFileStream.readInt();

                iUnpackedSize = pArcFileStream.readInt();
                pData = new byte[iDataLength];
                
                pArcFileStream.readBuffer(pData, iDataLength);

                // Equal sizes mean the data was stored raw despite the flag, so the bytes are
                // returned without inflating.
                if (iUnpackedSize == iDataLength)
                {
                    return pData;
                }

                pUncompressedData = elvevioGZip.inflate(pData, iUnpackedSize);
                pData = null;

            }
            else
            {
                //uncompressed file
                iDataLength = pArcFileStream.readInt();
                pData = new byte[iDataLength];
                if (pData == null)
                {
                    return null;
                }

                pArcFileStream.readBuffer(pData, iDataLength);
                return pData;
            }

            return pUncompressedData;
        }

        /// <summary>
        /// Loads the file table of the archive unless the same path is already mounted. Each call
        /// replaces the previous table.
        /// Archive layout (all integers big-endian):
        ///   offset 0: 4 bytes magic 'E','P','A','K' (45 50 41 4B), checked by elvevio.isValidElvevioFile
        ///   offset 4: u8 version, must be 4
        ///   offset 5: u8 unused (0)
        ///   offset 6: u16 entry count
        ///   offset 8: u32 refresh value (read and ignored)
        ///   offset 12: count x { u32 elvevioHash.hashValue of the file name, u32 info word }
        ///   Info word: bit 31 = 1 compressed / 0 stored; bits 26-30 = part number (0 = this file,
        ///   n = "&lt;name&gt;n.pak"); bits 0-25 = byte offset of the entry in that file.
        ///   Stored entry at its offset: u32 length, then length bytes.
        ///   Compressed entry: u32 packed length, u32 unpacked length, then packed bytes, a zlib
        ///   stream unpacked by elvevioGZip.inflate; equal lengths mean the bytes are stored raw.
        /// </summary>
        bool mount(elvevioFileStream pArcFileStream, string pszArchive)
        {
            uint iPathHash = elvevioHash.hashValue(pszArchive);

            // Remounting the same path is skipped, so repeated reads from one archive parse the
            // header only once.
            if (m_currArchive == iPathHash)
            {
                return true;
            }

            // first unmount the current archive
            unmount();

            byte[] ftype = new byte[5];
            pArcFileStream.readBuffer(ftype, 5);
            
            // The 5-byte header must identify an archive file. On failure the old table has
            // already been cleared.
            if (!elvevio.isValidElvevioFile(ftype, elvevio.elvevioFileType.ELVEVIO_FILE_ARCHIVE, 4))
            {
                return false;
            }

            // The count starts at byte 6, after the 5-byte header, so byte 5 is skipped.
            pArcFileStream.seek(6);

            //get number of files in archive
            ushort iFileCount = pArcFileStream.readShort();
            //refresh value
            uint refValue = pArcFileStream.readInt();

            for (int i = 0; i < iFileCount; ++i)
            {
                //get hash of the particular resource in the archive
                uint fileName = pArcFileStream.readInt();
                //get file info ( data position, etc )
                uint fileInfo = pArcFileStream.readInt();
                // Dictionary.Add throws on a duplicate hash. A duplicate clears the whole table
                // and fails the mount rather than keeping a partial one.
                try
                {
                    m_pFat.Add(fileName, fileInfo);
                }
                catch
                {
                    unmount();
                    return false;
                }
            }

            m_currArchive = iPathHash;
            return true;
        }

        void unmount()
        {
            m_pFat.Clear();
            m_currArchive = 0;
        }

        ~elvevioResMgr()
        {
            unmount();
            m_pFat = null;
        }

        private elvevioResMgr()
        {
            m_currArchive = 0;
            m_pFat = new Dictionary<uint, uint>();
        }

        #endregion
    }
}
