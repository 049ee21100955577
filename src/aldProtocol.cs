namespace Implode
{
    /// <summary>
    /// Callback of AsyncLevelDownloader, one call when a whole zone has downloaded or failed.
    /// </summary>
    public interface aldProtocol
    {
        void zoneDownloadComplete(int returnCode, uint associativeId);
    }
}
