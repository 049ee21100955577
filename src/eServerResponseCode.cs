namespace Implode
{
    /// <summary>
    /// Return codes a dsrProtocol.requestComplete receives from the sign-in and level-share
    /// requests: the first byte of the server's answer (see DataSendReceive.getReturnCodeFromBuffer)
    /// or a code DataSendReceive makes itself.
    /// </summary>
    public enum eServerResponseCode
    {
        RESPONSE_CODE_SUCCESS = (int)eAuth_ReturnCode.A_RET_OK,
        RESPONSE_CODE_UNKNOWN_ERROR = (int)eAuth_ReturnCode.A_RET_UNKNOWN_ERROR,
        /// <summary>
        /// -9: the sign-in server knows no such user and password; dcSelectProjectView then
        /// registers the gamer.
        /// </summary>
        RESPONSE_CODE_INCOMPLETE_REPORT = (int)eAuth_ReturnCode.A_RET_UN_PW_COMBO_ERROR,
        /// <summary>
        /// -11: the level-share server already has a zone of that name.
        /// </summary>
        RESPONSE_CODE_INVALID_ZONE_NAME = (int)eLS_ReturnCode.LS_RET_ZONE_ALREADY_EXISTS,
        /// <summary>
        /// -17: the server knows no such user name.
        /// </summary>
        RESPONSE_CODE_INVALID_USERNAME = (int)eAuth_ReturnCode.A_RET_UN_NOT_FOUND,
        /// <summary>
        /// -401: DataSendReceive's code for a failed request while the network is reachable.
        /// </summary>
        RESPONSE_CODE_UNAUTHORIZED = (int)eDSR_ReturnCode.DSR_RET_CANNOT_CONNECT,
        /// <summary>
        /// -402: an answer with no data.
        /// </summary>
        RESPONSE_CODE_REQUEST_ERROR = (int)eDSR_ReturnCode.DSR_RET_NO_DATA,
        /// <summary>
        /// -408: DataSendReceive's code for a failed request while the network is unreachable.
        /// </summary>
        RESPONSE_CODE_TIMEOUT = (int)eDSR_ReturnCode.DSR_RET_CONNECTION_DEAD,
    }
}
