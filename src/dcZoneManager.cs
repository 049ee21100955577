/*
 * Keeps the player's custom zones and downloaded zones in two separate lists, and fills both from
 * one data file under EditorLevels when the instance is created. The file is rewritten when zones
 * are deleted, moved or saved from the download queue. Callers choose a list through an eZoneType
 * argument, and the shorter overloads default to the custom list. The file holds a version number,
 * the custom zones and, outside trial mode, the downloaded zones, and Save calls SaveSize first so
 * the file can be created at its exact size. Downloaded zones pass through a save queue, where
 * each one is added to the list and saved before the next is taken.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;



namespace Implode
{
    public class dcZoneManager
    {
        /// <summary>
        /// 65000 is below 65535, the largest count the ushort count fields in the save file can
        /// hold.
        /// </summary>
        public const ushort MAX_NUM_DOWNLOADED_ZONES = 65000;

        /// <summary>
        /// Stored inside the EditorLevels directory; Save and Load both build the same relative
        /// path from it.
        /// </summary>
        private const string dc_customZones_filename = "dc_customZones.dat";

        /// <summary>
        /// Private, so createInstance is the only way to get an instance, and it creates the lists
        /// before Load fills them.
        /// </summary>
        private dcZoneManager()
        {
        }
        /// <summary>
        /// Finalizer: if downloads are still waiting in the save queue, it hands the first of them
        /// back to addDownloadedZone, then nulls each list entry and the lists themselves.
        /// </summary>
        ~dcZoneManager()
        {
            if (m_pDownloadSaveQueue.Count > 0)
            {
                addDownloadedZone(m_pDownloadSaveQueue[0]);
            }

            m_pDownloadSaveQueue = null;

            int iSize = m_pZoneList.Count;
            for (int iZone = 0; iZone < iSize; ++iZone)
            {
                m_pZoneList[iZone] = null;
            }

            m_pZoneList = null;

            iSize = m_pDownloadedZoneList.Count;
            for (int iZone = 0; iZone < iSize; ++iZone)
            {
                m_pDownloadedZoneList[iZone] = null;
            }

            m_pDownloadedZoneList = null;
        }

        public static dcZoneManager createInstance()
        {
            dcZoneManager pInstance = new dcZoneManager();

            if (pInstance == null)
            {
                return null;
            }

            // All three lists must exist before Load runs, since Load adds the zones it reads
            // straight into them.
            pInstance.m_pZoneList = new List<dcCustomZone>();
            pInstance.m_pDownloadedZoneList = new List<dcCustomZone>();
            pInstance.m_pDownloadSaveQueue = new List<dcCustomZone>();
            pInstance.Load();

            return pInstance;
        }

        /// <summary>
        /// Adds to iSize, rather than replacing it, the byte count Save will write; the version and
        /// each count take two bytes as ushorts. Example outside trial mode with custom zones of 40
        /// and 60 bytes and one downloaded zone of 30 bytes: 2 + 2 + 40 + 60 + 2 + 30 = 136.
        /// </summary>
        public void SaveSize(ref uint iSize)
        {
            iSize += 2;     // version id
            iSize += 2;     // number of zones

            int iNumZones = m_pZoneList.Count;
            for (int iZone = 0; iZone < iNumZones; ++iZone)
            {
                m_pZoneList[iZone].SaveSize(ref iSize);
            }

            // No downloads in trial
            if (!MainApp.getInstance.IsTrialMode())
            {
                iSize += 2;     // number of downloaded zones

                iNumZones = m_pDownloadedZoneList.Count;
                for (int iZone = 0; iZone < iNumZones; ++iZone)
                {
                    m_pDownloadedZoneList[iZone].SaveSize(ref iSize);
                }
            }
        }

        public void Save()
        {
            // Starts at zero because SaveSize only adds to the value it is given.
            uint iSize = 0;
            SaveSize(ref iSize);

            // The directory must exist before FileIO.createInstance can create the file inside it.
            if (!FileIO.directoryExists("EditorLevels"))
            {
                FileIO.createDirectory("EditorLevels");
            }

            FileIO pFile = FileIO.createInstance(iSize, "EditorLevels\\" + dc_customZones_filename);

            if (pFile != null)
            {
                int iNumZones = m_pZoneList.Count;
                // Version 2 adds the downloaded-zone section after the custom zones; Load still
                // reads version 1 files, which lack it.
                uint iVersionID = 2;

                pFile.writeShort((ushort)iVersionID);
                // The count is written as a ushort, the two bytes SaveSize reserved for it, and
                // Load reads it back to know how many zones follow.
                pFile.writeShort((ushort)iNumZones);

                for (int iZone = 0; iZone < iNumZones; ++iZone)
                {
                    m_pZoneList[iZone].Save(pFile);
                }

                // No downloads in trial
                if (!MainApp.getInstance.IsTrialMode())
                {
                    iNumZones = m_pDownloadedZoneList.Count;
                    pFile.writeShort((ushort)iNumZones);

                    for (int iZone = 0; iZone < iNumZones; ++iZone)
                    {
                        m_pDownloadedZoneList[iZone].Save(pFile);
                    }
                }

                FileIO.close(pFile);
            }
        }


        /// <summary>
        /// Reads the file Save writes; if the file can't be opened, or its version is neither 1 nor
        /// 2, nothing is added and the lists stay as they were, empty when called from
        /// createInstance.
        /// </summary>
        private void Load()
        {
            FileIO pFile = FileIO.createInstance("EditorLevels\\" + dc_customZones_filename);

            if (pFile != null)
            {
                ushort iVersionID = pFile.readShort();

                if (iVersionID == 2 || iVersionID == 1)
                {
                    ushort iNumZones = pFile.readShort();

                    for (ushort iZone = 0; iZone < iNumZones; ++iZone)
                    {
                        // The zone reads its own data from the file; a null result is skipped
                        // without stopping the loop, so the count read above still bounds how many
                        // zones are attempted.
                        dcCustomZone pCustomZone = dcCustomZone.createInstance(pFile);

                        if (pCustomZone != null)
                        {
                            m_pZoneList.Add(pCustomZone);
                        }
                    }

                    // No downloads in trial
                    if (!MainApp.getInstance.IsTrialMode())
                    {
                        // Version 1 files end after the custom zones, so the downloaded count is
                        // read only from version 2 files.
                        if (iVersionID > 1)
                        {
                            iNumZones = pFile.readShort();

                            for (ushort iZone = 0; iZone < iNumZones; ++iZone)
                            {
                                dcCustomZone pCustomZone = dcCustomZone.createInstance(pFile);

                                if (pCustomZone != null)
                                {
                                    m_pDownloadedZoneList.Add(pCustomZone);
                                }
                            }
                        }
                    }
                }

                FileIO.close(pFile);
            }
        }

        /// <summary>
        /// Creates a custom zone; this takes the zone name first, while the name lookups below take
        /// the user name first.
        /// </summary>
        public void addZone(string pZoneName, string pUserName)
        {
            addZone(pZoneName, pUserName, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// The new zone goes into the list matching its type, but the file is not saved here; a
        /// type matched by neither case leaves the zone in no list.
        /// </summary>
        public void addZone(string pZoneName, string pUserName, dcCustomZone.eZoneType iZoneType)
        {
            dcCustomZone pZone = dcCustomZone.createInstance(pZoneName, pUserName, iZoneType);

            if (pZone != null)
            {
                switch (iZoneType)
                {
                    case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM:
                        m_pZoneList.Add(pZone);
                        break;
                    case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                        m_pDownloadedZoneList.Add(pZone);
                        break;
                }
            }
        }
        /// <summary>
        /// A null zone is ignored. When nothing is waiting, the zone is saved at once; otherwise it
        /// is appended so onDownloadSaveComplete saves it after the zones ahead of it.
        /// </summary>
        public void addDownloadedZone(dcCustomZone pZone)
        {
            if (pZone != null)
            {
                if (m_pDownloadSaveQueue.Count == 0)
                {
                    addDownloadedZoneAndSave(pZone);
                }
                else
                {
                    m_pDownloadSaveQueue.Add(pZone);
                }
            }
        }

        /// <summary>
        /// Adds the zone, rewrites the file, drops the queue head if there is one, then calls
        /// onDownloadSaveComplete, which comes back here for the next head until the queue is
        /// empty. Example: with queue [A, B] and A passed in, A is saved and removed, then B is
        /// saved and removed.
        /// </summary>
        public void addDownloadedZoneAndSave(dcCustomZone pZone)
        {
            if (pZone != null)
            {
                m_pDownloadedZoneList.Add(pZone);
                Save();

                if (m_pDownloadSaveQueue.Count > 0)
                {
                    m_pDownloadSaveQueue.RemoveAt(0);
                }

                onDownloadSaveComplete();
            }
        }

        /// <summary>
        /// Continues with the first queued zone; does nothing when the queue is empty, which ends
        /// the chain started by addDownloadedZoneAndSave.
        /// </summary>
        public void onDownloadSaveComplete()
        {
            if (m_pDownloadSaveQueue.Count > 0)
            {
                addDownloadedZoneAndSave(m_pDownloadSaveQueue[0]);
            }
        }

        public void deleteZone(int iIndex)
        {
            deleteZone(iIndex, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Custom zones keep their folders under EditorLevels and downloaded zones under
        /// DownloadLevels, so the folder removed depends on the type. An out-of-range index does
        /// nothing and skips the save. Removing a zone shifts every later zone down one index, so
        /// indices held by callers become stale.
        /// </summary>
        public void deleteZone(int iIndex, dcCustomZone.eZoneType iZoneType)
        {
            dcCustomZone pZone;
            string sDirectoryName;

            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM :
                    if (iIndex >= 0 && iIndex < m_pZoneList.Count)
                    {
                        pZone = m_pZoneList[iIndex];
                        sDirectoryName = "EditorLevels\\" + pZone.getDirectoryName();

                        // The zone's folder is removed first, and the file is rewritten afterwards
                        // so the saved list no longer names the zone.
                        FileIO.remove(sDirectoryName, true);

                        m_pZoneList[iIndex] = null;
                        m_pZoneList.RemoveAt(iIndex);

                        Save();
                    }
                    break;

                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    if (iIndex >= 0 && iIndex < m_pDownloadedZoneList.Count)
                    {
                        dcCustomZone pDownloadedZone = m_pDownloadedZoneList[iIndex];
                        string sDownloadedDirectoryName = "DownloadLevels\\" + pDownloadedZone.getDirectoryName();

                        FileIO.remove(sDownloadedDirectoryName, true);

                        m_pDownloadedZoneList[iIndex] = null;
                        m_pDownloadedZoneList.RemoveAt(iIndex);

                        Save();
                    }
                    break;
            }
        }
        /// <summary>
        /// Turns a custom zone into a downloaded one by copying its folder from EditorLevels to
        /// DownloadLevels, under the name creator, underscore, display name. Example: creator
        /// player1 and display name Caves give DownloadLevels\player1_Caves.
        /// </summary>
        public void moveCustomZone(int iIndex, string sOriginalDirName, string sCreatorName)
        {
            if (iIndex >= 0 && iIndex < m_pZoneList.Count)
            {
                dcCustomZone pZone = m_pZoneList[iIndex];
                string fullSourceDirName = "EditorLevels\\" + sOriginalDirName;
                string fullDestinationDirName = "DownloadLevels";

                if (!FileIO.directoryExists(fullDestinationDirName))
                {
                    FileIO.createDirectory("DownloadLevels");
                }

                fullDestinationDirName = fullDestinationDirName + "\\" + sCreatorName + "_" + pZone.getDisplayName();

                // Only a successful copy leads to removing the source and changing the lists; a
                // failed copy leaves the zone custom and the file unsaved.
                if (FileIO.copy(fullSourceDirName, fullDestinationDirName, true))
                {
                    FileIO.remove(fullSourceDirName, true);

                    // The same zone object moves between lists, so it is relabelled before being
                    // added; removing it from m_pZoneList shifts later custom indices down.
                    pZone.changeCreatorName(sCreatorName);
                    pZone.changeZoneType(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    m_pDownloadedZoneList.Add(pZone);
                    m_pZoneList.RemoveAt(iIndex);

                    Save();
                }
            }
        }
        
        public dcCustomZone getCustomZone(int iIndex)
        {
            return getCustomZone(iIndex, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Returns null for an out-of-range index or a type matched by neither case.
        /// </summary>
        public dcCustomZone getCustomZone(int iIndex, dcCustomZone.eZoneType iZoneType)
        {
            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM :
                    if (iIndex >= 0 && iIndex < m_pZoneList.Count)
                    {
                        return m_pZoneList[iIndex];
                    }
                    break;
                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    if (iIndex >= 0 && iIndex < m_pDownloadedZoneList.Count)
                    {
                        return m_pDownloadedZoneList[iIndex];
                    }
                    break;
            }

            return null;
        }
        public dcCustomZone getCustomZone(string pUserName, string pZoneName)
        {
            return getCustomZone(pUserName, pZoneName, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Returns the first zone whose display name and creator name both give 0 from
        /// string.CompareTo, which compares culture-sensitively; returns null when nothing matches
        /// or the type is matched by neither case.
        /// </summary>
        public dcCustomZone getCustomZone(string pUserName, string pZoneName, dcCustomZone.eZoneType iZoneType)
        {
            dcCustomZone pZone = null;

            int iSize;
            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM:
                    iSize = m_pZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pZoneList[iZone];

                        if (pZone.getDisplayName().CompareTo(pZoneName) == 0 &&
                            pZone.getCreatorName().CompareTo(pUserName) == 0)
                        {
                            return pZone;
                        }
                    }
                    break;

                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    iSize = m_pDownloadedZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pDownloadedZoneList[iZone];

                        if (pZone.getDisplayName().CompareTo(pZoneName) == 0 &&
                            pZone.getCreatorName().CompareTo(pUserName) == 0)
                        {
                            return pZone;
                        }
                    }
                    break;
            }

            return null;
        }
        
        public int getNumZones()
        {
            return getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Returns 0 for a type matched by neither case.
        /// </summary>
        public int getNumZones(dcCustomZone.eZoneType iZoneType)
        {
            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM:
                    return m_pZoneList.Count;

                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    return m_pDownloadedZoneList.Count;
            }
            return 0;
        }

        public int getNumCustomLevels()
        {
            return getNumCustomLevels(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Sums getLevelCount over every zone of the type: zones with 3 and 5 levels give 8, and an
        /// empty list gives 0.
        /// </summary>
        public int getNumCustomLevels(dcCustomZone.eZoneType iZoneType)
        {
            int iNumLevels = 0;

            dcCustomZone pZone = null;

            int iSize;
            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM:
                    iSize = m_pZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pZoneList[iZone];

                        iNumLevels += pZone.getLevelCount();
                    }
                    break;
                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    iSize = m_pDownloadedZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pDownloadedZoneList[iZone];

                        iNumLevels += pZone.getLevelCount();
                    }
                    break;
            }

                return iNumLevels;
        }

        public int getZoneIndex(string pUserName, string pZoneName)
        {
            return getZoneIndex(pUserName, pZoneName, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
        }
        /// <summary>
        /// Uses the same match rule as the name-based getCustomZone, but returns the position in
        /// the chosen list, or -1 when nothing matches; that position is what deleteZone,
        /// moveCustomZone and the index-based getCustomZone take.
        /// </summary>
        public int getZoneIndex(string pUserName, string pZoneName, dcCustomZone.eZoneType iZoneType)
        {
            dcCustomZone pZone = null;

            int iSize;
            switch (iZoneType)
            {
                case dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM:
                    iSize = m_pZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pZoneList[iZone];

                        if (pZone.getDisplayName().CompareTo(pZoneName) == 0 &&
                            pZone.getCreatorName().CompareTo(pUserName) == 0)
                        {
                            return iZone;
                        }
                    }
                    break;
                case dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED:
                    iSize = m_pDownloadedZoneList.Count;
                    for (int iZone = 0; iZone < iSize; ++iZone)
                    {
                        pZone = m_pDownloadedZoneList[iZone];

                        if (pZone.getDisplayName().CompareTo(pZoneName) == 0 &&
                            pZone.getCreatorName().CompareTo(pUserName) == 0)
                        {
                            return iZone;
                        }
                    }
                    break;
            }

            return -1;
        }

        /// <summary>
        /// Zones created in the editor; their folders are under EditorLevels.
        /// </summary>
        private List<dcCustomZone> m_pZoneList;
        /// <summary>
        /// Downloaded zones and zones moved here by moveCustomZone; their folders are under
        /// DownloadLevels.
        /// </summary>
        private List<dcCustomZone> m_pDownloadedZoneList;

        /// <summary>
        /// Downloaded zones waiting to be saved; addDownloadedZoneAndSave removes the head after
        /// each save.
        /// </summary>
        private List<dcCustomZone> m_pDownloadSaveQueue;
    }
}
