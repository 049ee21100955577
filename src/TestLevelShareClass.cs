/*
 * Fetches a list of shared zones and downloads the first one into a local folder. The constructor
 * sends a zone-list request for category 2, asking for up to 25 results from offset 0. The reply
 * comes back through requestComplete. On return code 1, it reads the zone data and, when the list
 * is not empty, calls downloadZone for entry 0. downloadZone prepares a
 * "DownloadLevels/creator_name" folder and passes the zone to the asynchronous downloader. That
 * downloader then reports back through zoneDownloadComplete.
 */
namespace Implode
{
    using System.Collections.Generic;

    public class TestLevelShareClass : dsrProtocol, admProtocol, aldProtocol
    {
        private LevelShare m_pLevelShare;

        private List<ZoneInfo> m_pZoneInfoList;

        private AsyncLevelDownloader m_pLevelDownloader;
        
        public TestLevelShareClass()
        {
            this.m_pLevelShare = LevelShare.createInstance();

            this.m_pZoneInfoList = new List<ZoneInfo>();

            this.m_pLevelDownloader = AsyncLevelDownloader.createInstance();

            Request newRequest = Request.createInstance();

            newRequest.eRequest = eLS_RequestType.LS_REQ_GET_ZONE_LIST;
            newRequest.uiResultsOffset = 0;
            newRequest.iMaxNumResults = 25;
            newRequest.uiCategory = 2;
            newRequest.strUsername = null;
            newRequest.strPassword = null;

            // Passing this registers the object as the callback, so the answer arrives in
            // requestComplete rather than as a return value.
            this.m_pLevelShare.sendRequest(newRequest, this);
        }

        public void requestComplete(int returnCode, byte[] data, uint additionalInfo)
        {
            switch (returnCode)
            {
                // Only return code 1 is acted on; any other code leaves the zone list as it was.
                case 1:
                    {
                        bool success = false;

                        // The success flag is filled in by getZoneData but is not checked before
                        // the list is used.
                        this.m_pZoneInfoList = this.m_pLevelShare.getZoneData(ref success);

                        if (this.m_pZoneInfoList.Count > 0)
                        {
                            this.downloadZone(0);
                        }
                    }

                    break;
            }
        }

        public void downloadComplete(int returnCode, byte[] data, uint downloadID, uint associativeID, uint flags)
        {
        }

        public void zoneDownloadComplete(int returnCode, uint zonedownloadID)
        {
            // Forwards the finished download id to the same downloader that started the zone
            // download.
            this.m_pLevelDownloader.notifyComplete(zonedownloadID);
        }

        public void downloadZone(int id)
        {
            if (!FileIO.directoryExists("DownloadLevels"))
            {
                FileIO.createDirectory("DownloadLevels");
            }

            ZoneInfo downloadZone = this.m_pZoneInfoList[id];

            string folderName = downloadZone.m_sCreator + "_" + downloadZone.m_sName;

            // A creator or name containing '/', '\\' or ':' would yield a path outside a single
            // subfolder, so the zone is skipped. For example, creator "a/b" would give
            // "DownloadLevels/a/b_name".
            if (folderName.IndexOfAny(new char[] { '/', '\\', ':' }) >= 0)
            {
                return;
            }

            string levelname = "DownloadLevels/" + folderName;

            // An existing folder for the same creator and name is removed and recreated, so each
            // download starts with an empty directory.
            if (FileIO.directoryExists(levelname))
            {
                FileIO.remove(levelname);
            }

            FileIO.createDirectory(levelname);

            bool success = false;

            this.m_pLevelDownloader.downloadZone(downloadZone, ref success, this);
        }
    }
}
