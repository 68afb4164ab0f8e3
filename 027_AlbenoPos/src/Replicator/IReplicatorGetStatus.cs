namespace Albeno.Pos.Replicator
{
    /// <summary>
    /// Returns the HTTP status code result of a replicator client response.
    /// </summary>
    public interface IReplicatorGetStatus
    {
        HttpStatusCodeResult HttpClientReplicatorResponse();
    }
}
