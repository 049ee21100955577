/*
 * Lists authentication request kinds and result codes, where negative values mean failure and zero
 * or above mean success, plus a flag bit for tagging requests.
 */
namespace Implode
{
    public enum eAuth_RequestType
    {
        A_REQ_NONE = -1,
        A_REQ_AUTHENTICATE = 0,
        A_REQ_REGISTER = 1,
        A_REQ_RETRIEVE_UN = 2,
        A_REQ_RETRIEVE_PW = 3,
        A_REQ_REPORT_CONCERN = 4,
    }

    public enum eAuth_ReturnCode
    {
        // General (error) codes
        A_RET_UNKNOWN_ERROR = -1,
        A_RET_DB_ERROR = -3,
        A_RET_INVALID_PARAMS = -8,
        A_RET_UN_PW_COMBO_ERROR = -9,
        A_RET_UN_ALREADY_EXISTS = -14,
        A_RET_EMAIL_ALREADY_EXISTS = -15,
        A_RET_EMAIL_NOT_FOUND = -16,
        A_RET_UN_NOT_FOUND = -17,
        A_RET_EMAIL_ON_FILE_INVALID = -18,

        // General successful responses
        A_RET_OK = 0,
        A_RET_UN_RETRIEVED = 1,


        // Non-Server Return Codes
        A_RET_CANNOT_CONNECT = (int)eDSR_ReturnCode.DSR_RET_CANNOT_CONNECT,
    }

    public enum eAuth_Type_Flag
    {
        /// <summary>
        /// Bit 30 (1073741824) lies above every request value listed, so ORing it onto one leaves
        /// the low bits intact.
        /// </summary>
        A_TYPE_REQ = (1 << 30),
    }
}
