namespace Albeno.Pos.Replicator
{
    /// <summary>
    /// Executes one replicator command and returns its HTTP status code result.
    /// </summary>
    public interface IReplicatorCommand
    {
        HttpStatusCodeResult Execute();
    }
}
