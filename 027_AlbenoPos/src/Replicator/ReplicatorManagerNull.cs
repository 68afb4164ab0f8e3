/*
 * No-op manager: Execute ignores the draft and sends nothing.
 */
namespace Albeno.Pos.Replicator
{
    class ReplicatorManagerNull : IReplicatorManager
    {
        public void Execute(Draft draft)
        {
        }
    }
}
