namespace NNFServer.Enums
{
    /// <summary>
    /// Keys of Holder.HolderDownload for the session's replies.
    /// </summary>
    public static class SessionData
    {
        /// <summary>
        /// The system-information reply, kept under its transaction code.
        /// </summary>
        public const short SystemInfo = (short)Structure.DownloadType.SYSTEM_INFORMATION_OUT;
    }
}
