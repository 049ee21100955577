namespace Implode
{
    /// <summary>
    /// Callback of DataSendReceive and of the Authentication and LevelShare requests built on it.
    /// </summary>
    public interface dsrProtocol
    {
        /// <summary>
        /// returnCode is the server's status (first byte of data) or a negative transport code;
        /// additionalInfo is the value the request was sent with.
        /// </summary>
        void requestComplete(int returnCode, byte[] data, uint additionalInfo);
    }
}
