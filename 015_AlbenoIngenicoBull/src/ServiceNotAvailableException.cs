namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The terminal reports it cannot reach its host.
    /// </summary>
    public class ServiceNotAvailableException : IngenicoBullException
    {
        public ServiceNotAvailableException(string message) : base(message) { }
    }
}
