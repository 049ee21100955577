using System;
using System.Collections.Generic;


namespace Implode
{
  /// <summary>
  /// Tracks one zone (level pack) download: its zone ID, the per-file download IDs still
  /// outstanding, the callback to notify and how many retries have been spent.
  /// </summary>
  public class ZoneDownloadInfo
  {
    public uint m_uiID;
    public ZoneInfo m_pZoneInfo;
    public List<uint> m_pAssociatedDownloadIDs;
    public aldProtocol m_pCallback;
    public int m_iRetryCount;


    public ZoneDownloadInfo()
    {
      m_uiID = 0;
      m_pZoneInfo = null;
      m_pAssociatedDownloadIDs = null;
      m_pCallback = null;
      m_iRetryCount = 0;
    }

    ~ZoneDownloadInfo()
    {
      if (m_pAssociatedDownloadIDs != null)
      {
        m_pAssociatedDownloadIDs.Clear();
        m_pAssociatedDownloadIDs = null;
      }

      m_pZoneInfo = null;
      m_pCallback = null;
    }

    /// <summary>
    /// IDs below 1 are ignored, so a failed (zero) download ID never enters the outstanding list.
    /// </summary>
    public void addDownloadId(uint downloadID)
    {
      if (downloadID < 1) return;
      if (m_pAssociatedDownloadIDs == null)
      {
        m_pAssociatedDownloadIDs = new List<uint>();
      }
      m_pAssociatedDownloadIDs.Add(downloadID);
    }

    /// <summary>
    /// Returns true when no file downloads remain for this zone, which is the signal that the zone
    /// is finished; a list that was never created also counts as finished.
    /// </summary>
    public bool removeDownloadId(uint downloadID)
    {
      if (m_pAssociatedDownloadIDs == null) return true;

      m_pAssociatedDownloadIDs.Remove(downloadID);
      return (m_pAssociatedDownloadIDs.Count == 0);
    }

  }

  /// <summary>
  /// Queues every file of a zone with the download manager, writes each received file under
  /// DownloadLevels and calls back once per zone when the last file lands or on the first failure.
  /// </summary>
  public class AsyncLevelDownloader : admProtocol
  {
    /// <summary>
    /// Peak number of times we will attempt to remake the zone download, only occurs after a download failure
    /// </summary>
    int m_iMaxRetryCount = 2;
    /// <summary>
    /// Peak number of zone downloads at any one given time, with individual downloads counting in triplicate per zone.
    /// I.E. if a single number is set to X, the network stack will be servicing X*3 connections.
    /// </summary>
    int m_iMaxZoneDownloads = 5;

    AsyncDownloadMgr m_pADM;
    uint m_uiCurrentZoneID;
    Dictionary<uint, ZoneDownloadInfo> m_pZones;

    

    ~AsyncLevelDownloader()
    {
      m_pADM = null;
      if (m_pZones != null)
      {
        m_pZones.Clear();
        m_pZones = null;
      }
    }

    /// <summary>
    /// Creates an instance of AsyncLevelDownloader with defaults set on maximum retry count and allowed download count
    /// </summary>
    /// <returns>AsyncLevelDownloader</returns>
    static public AsyncLevelDownloader createInstance()
    {
      AsyncLevelDownloader returnMe = new AsyncLevelDownloader();
      if (returnMe == null)
      {
        return null;
      }
      return returnMe;
    }

    /// <summary>
    /// Creates an instance of AsyncLevelDownloader and forewarns it how large to expect the
    /// queue to reach.  Advisable to set maxZoneDownloads to 1 for low memory systems
    /// </summary>
    /// <param name="maxZoneDownloads">maximum number of zones to allow downloads on at one time</param>
    /// <param name="maxDownloadRetryCount">maximum number of times to attempt to re-create the zone download queue</param>
    /// <returns>AsyncLevelDownloader on success, NULL on any alloc failure</returns>
    static public AsyncLevelDownloader createInstance(int maxZoneDownloads, int maxDownloadRetryCount)
    {
      AsyncLevelDownloader returnMe = new AsyncLevelDownloader();
      if (returnMe == null)
      {
        return null;
      }
      returnMe.m_iMaxZoneDownloads = maxZoneDownloads;
      returnMe.m_iMaxRetryCount = maxDownloadRetryCount;

      return returnMe;
    }

    /// <summary>
    /// Queues up a zone of levels to be downloaded from the hosting site.  Will return 0x0000 if there are
    /// too many concurrent zones downloading, or a bad parameter 'zone'.  Can also return 0x0000 on device memory fault.
    /// </summary>
    /// <param name="zone">valid pointer to zone info as remote, do not delete unless cancel has be invoked</param>
    /// <param name="callback">callback to service</param>
    /// <returns>downloadID, can also get via zone check, 0 on failure</returns>
    public uint downloadZone(ZoneInfo zone, ref bool bIsMaxDownload,
                             aldProtocol callback)
    {
      if (zone == null)
      {
        return 0;
      }

      // Creator and name become folder and file names, so a separator in either could escape the
      // zone's own folder.
      if (!isSinglePathSegment(zone.m_sCreator) || !isSinglePathSegment(zone.m_sName))
      {
        return 0;
      }

      if (m_pZones == null)
      {
        m_pZones = new Dictionary<uint, ZoneDownloadInfo>();
      }
      else
      {
        // The zone cap is only checked once the dictionary exists, so the very first call is never
        // refused.
        if (m_pZones.Count >= m_iMaxZoneDownloads)
        {
          bIsMaxDownload = true;
          return 0;
        }
      }

      if (m_pADM == null)
      {
        m_pADM = AsyncDownloadMgr.createInstance();
      }

      ZoneDownloadInfo inf = new ZoneDownloadInfo();
      // Zone IDs start at 1 and only increase, so 0 stays free as the failure return value.
      inf.m_uiID = ++m_uiCurrentZoneID;

      // The zone is registered before any file is queued so that cancelDownload can find and undo
      // a partial queue.
      m_pZones[m_uiCurrentZoneID] = inf;

      inf.m_pCallback = callback;
      inf.m_pZoneInfo = zone;

      string deviceName = "iphone";
      string url = LevelShare.getURL();
      string creator = inf.m_pZoneInfo.m_sCreator.ToLower();
      string creatorEnc = DataSendReceive.urlEncodeValue(creator);
      string name = inf.m_pZoneInfo.m_sName.ToLower();
      string nameEnc = DataSendReceive.urlEncodeValue(name);
      string urlappend = url + "/implode/" + creatorEnc + "/" + nameEnc + "/";

      uint downloadID = 0;
      for (int i = 1; i <= inf.m_pZoneInfo.m_iNumLevels; ++i)
      {
        // The level number rides in the top byte of the flags, with the file kind in the low bits;
        // level 3 gives 0x03000000. Only levels 1 to 255 survive the 0xFF mask.
        uint levelNum = (uint)((0xFF & i) << 24);

        downloadID = m_pADM.download(urlappend + "level" + i + ".dat", ref bIsMaxDownload,
                          (uint)(eLevelDownloadFlags.LDL_FLG_FILE_PHYS) | levelNum, m_uiCurrentZoneID, this);

        // On a zero ID or a full manager the loop stops, leaving the files already queued listed
        // on the zone for the cancel below.
        if (downloadID == 0 || bIsMaxDownload) break;
        
        inf.addDownloadId(downloadID);

        downloadID = m_pADM.download(urlappend + deviceName + i + ".png", ref bIsMaxDownload,
                           (uint)(eLevelDownloadFlags.LDL_FLG_FILE_PREV) | levelNum, m_uiCurrentZoneID, this);

        if (downloadID == 0 || bIsMaxDownload) break;

        inf.addDownloadId(downloadID);

        downloadID = m_pADM.download(urlappend + "score" + i + ".dat", ref bIsMaxDownload,
                          (uint)(eLevelDownloadFlags.LDL_FLG_FILE_SCORE) | levelNum, m_uiCurrentZoneID, this);

        if (downloadID == 0 || bIsMaxDownload) break;

        inf.addDownloadId(downloadID);
      }
      inf = null;

      // A partial zone is never left running: everything queued so far is cancelled and the zone
      // is removed.
      if (bIsMaxDownload)
      {
        cancelDownload(m_uiCurrentZoneID);
        return 0;
      }

      return m_uiCurrentZoneID;
    }

    /// <summary>
    /// Notification of completion for DownLoadManager, removes an associated ADM key with asyncLevel
    /// </summary>
    /// <param name="downLoadId">ID of the zone download to release</param>
    public void notifyComplete(uint downLoadId)
    {
      // The ID passed in is treated as a zone ID here, so a completed notification drops the whole
      // zone with its remaining files.
      cancelDownload(downLoadId);

      return;
    }

    /// <summary>
    /// Retries to fetch the zone download again if the original attempt failed for whatever reason.
    /// </summary>
    /// <param name="downLoadId">Zone ID to retry</param>
    /// <returns>0 on success, else internal API error code</returns>
    public int retryDownload(uint downLoadId)
    {
      ZoneDownloadInfo inf = null;
      // Nothing creates m_pZones here, so this call depends on downloadZone having run first.
      if (m_pZones.ContainsKey(downLoadId))
      {
        inf = m_pZones[downLoadId];
      }
      if (inf == null)
      {
        return -405;
      }

      // Retries are capped per zone; with the default of 2, the third retry call returns -406
      // without touching the zone.
      if (inf.m_iRetryCount >= m_iMaxRetryCount)
      {
        /* application state should remove this zone, personally if a download 
           fails once it is likely to fail forever
         */
        return -406;
      }

      ++(inf.m_iRetryCount);

      // Outstanding downloads are cancelled first so a file is never fetched twice for the same
      // zone.
      if(inf.m_pAssociatedDownloadIDs != null)
      {
        int iDownCount = inf.m_pAssociatedDownloadIDs.Count;
        for(int i = 0; i < iDownCount; ++i)
        {
          uint id = inf.m_pAssociatedDownloadIDs[i];
          m_pADM.cancelDownload(id);
        }
        inf.m_pAssociatedDownloadIDs.Clear();
      }

      string url = LevelShare.getURL();
      string creator = inf.m_pZoneInfo.m_sCreator.ToLower();
      string name = inf.m_pZoneInfo.m_sName.ToLower();
      string creatorEnc = DataSendReceive.urlEncodeValue(creator);
      string nameEnc = DataSendReceive.urlEncodeValue(name);
      string urlappend = url + "/implode/" + creatorEnc + "/" + nameEnc + "/";

      string as_device = "iphone";
      // Local path prefix matching the one downloadComplete writes to; only files missing on disk
      // are requested again. The phys file is checked as ".phys" although it is fetched as
      // level*.dat, because downloadComplete saves PHYS data with that extension.
      string filecheck = "DownloadLevels\\" + inf.m_pZoneInfo.m_sCreator + "_" + inf.m_pZoneInfo.m_sName + "\\" + inf.m_pZoneInfo.m_sName + "_project_";
      bool bIsMaxDownload = false;

      for (int i = 1; i <= inf.m_pZoneInfo.m_iNumLevels; ++i)
      {
        uint levelNum = (uint)((0xFF & i) << 24);

        string folder = filecheck + i + ".png";
        if (!FileIO.fileExists(folder))
        {
          uint downloadID = m_pADM.download(urlappend + as_device + i + ".png", ref bIsMaxDownload,
                            (uint)(eLevelDownloadFlags.LDL_FLG_FILE_PREV) | levelNum, downLoadId, this);
  
          // Unlike downloadZone, a failure here returns at once and leaves the files already
          // re-queued listed on the zone.
          if (downloadID == 0)
          {
            if (bIsMaxDownload)
            {
              return -407;
            }

            return -401;
          }
          inf.addDownloadId(downloadID);
        }

        folder = filecheck + i + ".dat";
        if (!FileIO.fileExists(folder))
        {
          uint downloadID = m_pADM.download(urlappend + "score" + i + ".dat", ref bIsMaxDownload,
                            (uint)(eLevelDownloadFlags.LDL_FLG_FILE_SCORE) | levelNum, downLoadId, this);
  
          if (downloadID == 0)
          {
            if (bIsMaxDownload)
            {
              return -407;
            }

            return -401;
          }
          inf.addDownloadId(downloadID);
        }

        folder = filecheck + i + ".phys";
        if (!FileIO.fileExists(folder))
        {
          uint downloadID = m_pADM.download(urlappend + "level" + i + ".dat", ref bIsMaxDownload,
                            (uint)(eLevelDownloadFlags.LDL_FLG_FILE_PHYS) | levelNum, downLoadId, this);
  
          if (downloadID == 0)
          {
            if (bIsMaxDownload)
            {
              return -407;
            }

            return -401;
          }
          inf.addDownloadId(downloadID);
        }
      }

      return 0;
    }

    /// <summary>
    /// Cancels a single zone download, for all other zone downloads see cancelAllDownloads
    /// </summary>
    /// <param name="zoneDownloadID">zone ID to cancel</param>
    public void cancelDownload(uint zoneDownloadID)
    {
      ZoneDownloadInfo inf = null;
      
      // Expects m_pZones to exist, as downloadZone creates it.
      if (m_pZones.ContainsKey(zoneDownloadID))
      {
        inf = m_pZones[zoneDownloadID];
      }

      if (inf == null) return;

      if (inf.m_pAssociatedDownloadIDs != null)
      {
        int iDownLoadCount = inf.m_pAssociatedDownloadIDs.Count;
        for (int i = 0; i < iDownLoadCount; ++i)
        {
          m_pADM.cancelDownload(inf.m_pAssociatedDownloadIDs[i]);
        }
      }
      m_pZones.Remove(zoneDownloadID);
    }

    /// <summary>
    /// Cancels every file in the download manager, not just those belonging to zones, and forgets
    /// all zones without calling their callbacks.
    /// </summary>
    public void cancelAllDownloads()
    {
      if (m_pADM != null) { m_pADM.cancelAllDownloads(); }
      if (m_pZones != null) { m_pZones.Clear(); }
    }

    /// <summary>
    /// Zone creator and name form folder and file names under DownloadLevels, so they may not hold path separators
    /// </summary>
    private static bool isSinglePathSegment(string value)
    {
      return value.IndexOfAny(new char[] { '\\', '/' }) < 0;
    }

    /// <summary>
    /// Completion notification for DownLoadManager, upon recieveing the last file for a zone download, callsback
    /// with a completed status
    /// </summary>
    /// <param name="returnCode">return code from server as delivered via http/s</param>
    /// <param name="data">file data from web</param>
    /// <param name="downloadID">id from the load manager directly</param>
    /// <param name="associativeID">id from our system for associating files</param>
    /// <param name="flags">Bit32 structure, see eLevelDownloadFlags</param>
    public void downloadComplete(int returnCode, byte[] data,
                           uint downloadID, uint associativeID, uint flags)
    {
      ZoneDownloadInfo inf = null;
      
      if (m_pZones.ContainsKey(associativeID))
      {
        inf = m_pZones[associativeID];
      }

      // Files for a zone that was cancelled or never known are dropped without being written.
      if (inf != null)
      {
        // Any server error ends the zone through the callback at once; the zone stays registered
        // so retryDownload can still run.
        if (returnCode != 0)
        {
          inf.m_pCallback.zoneDownloadComplete(returnCode, associativeID);
          return;
        }
        uint        uiLevelNum = (uint)((0xFF000000 & flags) >> 24); //get the level number back from the flags
        string      ext = null;
        // SCORE is tested before PHYS and SPRITE, so if several kind bits were set the file would
        // be saved as ".dat".
        if (Convert.ToBoolean(flags & (uint)eLevelDownloadFlags.LDL_FLG_FILE_SCORE))
        {
          ext = ".dat";
        }
        else if (Convert.ToBoolean(flags & (uint)eLevelDownloadFlags.LDL_FLG_FILE_PHYS))
        {
          ext = ".phys";
        }
        else if (Convert.ToBoolean(flags & (uint)eLevelDownloadFlags.LDL_FLG_FILE_PREV))
        {
          ext = ".png";
        }

        string creator = inf.m_pZoneInfo.m_sCreator;
        string name = inf.m_pZoneInfo.m_sName;
        string filename = "DownloadLevels\\" + creator + "_" + name + "\\" + name + "_project_" + uiLevelNum + ext;

        FileIO pFile = FileIO.createInstance((uint)data.Length, filename);
        if (pFile != null)
        {
          pFile.writeStream(data, (uint)data.Length);
          int fileClose = FileIO.close(pFile);

          // A close result of 2 is reported as -403; every other non-zero result is reported as
          // -404.
          if( fileClose == 2) //error condition
          {
            returnCode = -403;
            inf.m_pCallback.zoneDownloadComplete(returnCode, associativeID);

            return;
          }
          else if (fileClose != 0)
          {
            returnCode = -404;
            inf.m_pCallback.zoneDownloadComplete(returnCode, associativeID);

            return;
          }
        }
        else
        {
          /* unable to alloc disk memory, nothing we can do here, will retry later if someone takes the call to
             retryDownload(..) */
          returnCode = -404;
          inf.m_pCallback.zoneDownloadComplete(returnCode, associativeID);

          return;
        }
        /* ADM always completes just to clear memory if you want to retry.  That said, one may still terminate
           our download by having the interface check first with the ADM with the downloadID to ascertain completion
           before calling the callback */
        m_pADM.notifyComplete(downloadID);

        // The zone callback fires with a zero code only once, for the last outstanding file.
        if (inf.removeDownloadId(downloadID))
        {
          inf.m_pCallback.zoneDownloadComplete(returnCode, associativeID);
        }
      }


      return;
    }

  }
}
