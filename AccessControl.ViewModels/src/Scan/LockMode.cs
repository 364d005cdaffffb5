namespace AccessControl.ViewModels.Scan
{
    /// <summary>
    /// This determines how we should handle input of the passcode.
    /// </summary>
    public enum LockMode
    {
        /// <summary>
        /// Declaration order sets the values 0, 1, 2; reordering changes them.
        /// </summary>
        CreatePasscode,
        ReenterPasscode,
        Unlock
    }
}
