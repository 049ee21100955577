/*
 * Defines the download system's result codes, with zero for success and failures in the -401 to
 * -410 block, and bit flags naming which level files a download carries.
 */
using Microsoft.Xna.Framework.GamerServices;
using System.Windows;

namespace Implode
{
    public enum eDSR_ReturnCode
    {
        // Successful Responses
        DSR_RET_OK = 0,

        // Error Codes
        DSR_RET_CANNOT_CONNECT = -401,
        DSR_RET_NO_DATA = -402,
        DSR_RET_DISK_FULL = -403,
        DSR_RET_FILE_WRITE_FAILED = -404,

        DSR_RET_DOWNLOAD_NOT_FOUND = -405,
        DSR_RET_MAX_RETRY_ATTEMPTED = -406,
        DSR_RET_MAX_DL_LIMIT = -407,
        DSR_RET_CONNECTION_DEAD = -408,

        DSR_RET_UNKNOWN_CONTENT_LEN = -409,
        DSR_RET_INCONSISTENT_CONTENT_LEN = -410,
    }

    public enum eLevelDownloadFlags
    {
        /// <summary>
        /// Each file kind has its own bit, so FILE_PHYS, FILE_SCORE and FILE_PREV together give
        /// 0x07.
        /// </summary>
        LDL_FLG_NONE = 0x00,
        LDL_FLG_FILE_PHYS = 0x01,
        LDL_FLG_FILE_SCORE = 0x02,
        LDL_FLG_FILE_PREV = 0x04,
    }
}
