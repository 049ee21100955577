namespace Implode
{
    /// <summary>
    /// Callback of AsyncDownloadMgr / AsyncDownload, one call per finished download.
    /// </summary>
    public interface admProtocol
    {
        /// <summary>
        /// id is the download's id from AsyncDownloadMgr.download; associativeId and flags are
        /// the values the download was started with.
        /// </summary>
        void downloadComplete(int result, byte[] data, uint id, uint associativeId, uint flags);
    }
}
