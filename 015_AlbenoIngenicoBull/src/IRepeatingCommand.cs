namespace Albeno.IngenicoBull
{
    /// <summary>
    /// IRepeatingCommand interface desribes command extension that can be used
    /// to perform a particular command with repetition. 
    /// </summary>
    internal interface IRepeatingCommand
    {
        /// <summary>
        /// Number of times the command should be repeated if ResponseStatus
        /// is set to Timeout.
        /// </summary>
        int Times { get; set; }
    }
}
