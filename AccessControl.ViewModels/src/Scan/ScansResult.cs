namespace AccessControl.ViewModels.Scan
{
    /// <summary>
    /// A summary of the result of a series of scans, which is used to decide what message to display to the user.
    /// </summary>
    public enum ScansResult
    {
        /// <summary>
        /// Success is 0, the default, so an unset ScansResult reads as Success.
        /// </summary>
        Success,
        PartialSuccess,
        Failed, 
        UnknownError
    }
}
