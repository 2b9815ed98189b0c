namespace SyvoLio.Utility
{
    /// <summary>
    /// Upload state of an attachment.
    /// </summary>
    public enum DocumentStatus
    {
        /// <summary>
        /// None is value 0, so an unset status field reads as None.
        /// </summary>
        None,
        InProgress,
        Completed,
        Error
    }
}
