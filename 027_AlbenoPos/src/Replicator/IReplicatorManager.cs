namespace Albeno.Pos.Replicator
{
    /// <summary>
    /// Runs replication for a given draft and returns nothing to the caller.
    /// </summary>
    internal interface IReplicatorManager
    {
        void Execute(Draft draft);
    }
}
