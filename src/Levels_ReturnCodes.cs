/*
 * Lists request kinds and result codes for the levels service, with negatives for failures and
 * zero or above for success, and a flag bit for tagging its requests.
 */
namespace Implode
{
    public enum eLS_RequestType
    {
        LS_REQ_NONE = -1,
        LS_REQ_GET_ZONE_LIST = 0,
        LS_REQ_RATE_ZONE = 1,
        LS_REQ_CHECK_ZONE_NAME = 2,
        LS_REQ_UPLOAD_NEW_ZONE = 3,
        LS_REQ_DOWNLOAD_NOTIFICATION = 4,
        LS_REQ_REPORT_CONCERN = 5,
    }

    public enum eLS_ReturnCode
    {
        // General (error) codes
        LS_RET_UNKNOWN_ERROR = -1,
        LS_RET_DB_ERROR = -3,
        /// <summary>
        /// These general error values match eAuth_ReturnCode's, so a raw code means the same
        /// failure from either service.
        /// </summary>
        LS_RET_INVALID_PARAMS = -8,  // NEVER USE THIS!
        LS_RET_UN_PW_COMBO_ERROR = -9,    // NEVER USE THIS!

        LS_RET_INVALID_ZONE = -10,
        LS_RET_ZONE_ALREADY_EXISTS = -11,
        LS_RET_INVALID_RATING = -12,
        LS_RET_INVALID_DIFFICULTY = -13,
        LS_RET_OBSCENE_NAME = -20,


        // General successful responses
        LS_RET_OK = 0,
        LS_RET_ZONE_LIST = 1,


        // Non-Server Codes
        LS_RET_CANNOT_CONNECT = (int)eDSR_ReturnCode.DSR_RET_CANNOT_CONNECT,

        LS_RET_UNKNOWN_CONTENT_LEN = (int)eDSR_ReturnCode.DSR_RET_UNKNOWN_CONTENT_LEN,
        LS_RET_INCONSISTENT_CONTENT_LEN = (int)eDSR_ReturnCode.DSR_RET_INCONSISTENT_CONTENT_LEN,
    }

    public enum eLS_Type_Flag
    {
        /// <summary>
        /// Bit 29 is one below the authentication flag's bit 30, so the two request families can be
        /// told apart by which bit is set.
        /// </summary>
        LS_TYPE_REQ = (1 << 29)
    }
}
