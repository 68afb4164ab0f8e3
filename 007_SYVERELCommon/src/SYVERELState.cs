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
        Uninstall,
        BlockedBySignature,
        Production,
        VerificationMode,
        UnsuccessfulRegistration,

        // The same states under the names the processor's core (011) reads.
        Ready = Active,
        PINLocked = Locked,

        // The same states under the names the processor's web pages (014) show.
        online = Active,
        initializing = Boot,
        inactive = Inactive,
        locked = Locked,
        offline = PowerOff,
        invalid = BlockedBySignature
    }
}
