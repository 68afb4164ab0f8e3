namespace SYVEREL.Common
{
    /// <summary>
    /// Implicit values starting at 0 with Boot. Reordering changes the numbers held for existing
    /// states.
    /// </summary>
    public enum SYVERELState
    {
        Boot,
        Inactive,
        Locked,
        Active,
        PowerOff,
        LimitExceeded,
        Uninstall
    }
}
