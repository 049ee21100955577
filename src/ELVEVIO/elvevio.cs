namespace ELVEVIO
{
    /// <summary>
    /// Recognises the engine's own files by their header. A header is 4 magic bytes naming the
    /// file type followed by 1 version byte.
    /// </summary>
    class elvevio
    {
        /// <summary>
        /// The file types whose header isValidElvevioFile can check.
        /// </summary>
        public enum elvevioFileType
        {
            ELVEVIO_FILE_ARCHIVE = 0,
        }

        /// <summary>
        /// Magic of an archive (.pak): the ASCII bytes 'E','P','A','K' (0x45 0x50 0x41 0x4B).
        /// </summary>
        private static readonly byte[] ELVEVIO_ARCHIVE_MAGIC = { (byte)'E', (byte)'P', (byte)'A', (byte)'K' };

        /// <summary>
        /// True when header[0..3] hold the magic of the given type and header[4] equals version.
        /// elvevioResMgr.mount passes the first 5 bytes of an archive with version 4, so a valid
        /// archive starts 45 50 41 4B 04.
        /// </summary>
        public static bool isValidElvevioFile(byte[] header, elvevioFileType type, int version)
        {
            byte[] magic = null;

            switch (type)
            {
                case elvevioFileType.ELVEVIO_FILE_ARCHIVE:
                    magic = ELVEVIO_ARCHIVE_MAGIC;
                    break;
                default:
                    return false;
            }

            for (int i = 0; i < magic.Length; ++i)
            {
                if (header[i] != magic[i])
                {
                    return false;
                }
            }

            return header[magic.Length] == version;
        }
    }
}
