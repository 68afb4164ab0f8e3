namespace Albeno.Pos.Replicator
{
    /// <summary>
    /// Read-only replicator settings: primary URL, timeout in milliseconds, insert method,
    /// authorization key, and whether a configuration is present.
    /// </summary>
    public interface IReplicatorConfiguration
    { 
        string PrimaryUrl { get; }
        int TimeOutMillisec { get; }
        string InsertMethod { get; }
        string AuthorizationKey { get; }
        bool HasConfiguration { get; }
    }
}
