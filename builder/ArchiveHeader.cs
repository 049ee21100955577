namespace ContentBuilder
{
    /// <summary>
    /// The archive's 5-byte type header: the magic 'E','P','A','K' and version 4, which
    /// elvevio.isValidElvevioFile accepts for ELVEVIO_FILE_ARCHIVE when elvevioResMgr.mount asks
    /// with version 4. getHeader checks it with that same (linked) function.
    /// </summary>
    public static class ArchiveHeader
    {
        private const int ARCHIVE_VERSION = 4;

        public static byte[] getHeader()
        {
            byte[] header = new byte[] { (byte)'E', (byte)'P', (byte)'A', (byte)'K', ARCHIVE_VERSION };
            if (!ELVEVIO.elvevio.isValidElvevioFile(header, ELVEVIO.elvevio.elvevioFileType.ELVEVIO_FILE_ARCHIVE, ARCHIVE_VERSION))
            {
                throw new System.InvalidOperationException("elvevio.isValidElvevioFile does not accept the archive header");
            }
            return header;
        }
    }
}
