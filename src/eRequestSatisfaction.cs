namespace Implode
{
    /// <summary>
    /// Values of the additionalInfo a dsrProtocol.requestComplete receives. LevelShare.sendRequest
    /// passes the request type there, so the upload of a new zone answers with 3.
    /// </summary>
    public enum eRequestSatisfaction
    {
        SATISFACTION_REQUEST_BY_NETWORK = (int)eLS_RequestType.LS_REQ_UPLOAD_NEW_ZONE,
    }
}
