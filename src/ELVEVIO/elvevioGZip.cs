namespace ELVEVIO
{
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Unpacks compressed archive entries. The packed bytes are a zlib stream (RFC 1950: a 2-byte
    /// header such as 78 9C, raw deflate data, then the big-endian Adler-32 of the unpacked bytes),
    /// as written by System.IO.Compression.ZLibStream.
    /// </summary>
    class elvevioGZip
    {
        /// <summary>
        /// Returns exactly unpackedSize bytes, or null when the stream holds fewer. Bytes past
        /// unpackedSize are not read.
        /// </summary>
        public static byte[] inflate(byte[] data, uint unpackedSize)
        {
            byte[] pUnpacked = new byte[unpackedSize];
            int iRead = 0;

            using (MemoryStream pPacked = new MemoryStream(data))
            using (ZLibStream pZip = new ZLibStream(pPacked, CompressionMode.Decompress))
            {
                // Read may return fewer bytes than asked, so it is called until the buffer is
                // full or the stream ends.
                while (iRead < pUnpacked.Length)
                {
                    int iCount = pZip.Read(pUnpacked, iRead, pUnpacked.Length - iRead);
                    if (iCount == 0)
                    {
                        break;
                    }
                    iRead += iCount;
                }
            }

            if (iRead != pUnpacked.Length)
            {
                return null;
            }

            return pUnpacked;
        }
    }
}
