/*
 * Command wrapper that runs one replicator call on the supplied client and returns its classified
 * result unchanged.
 */
namespace Albeno.Pos.Replicator
{
    public class ReplicatorCommand : IReplicatorCommand
    {
        private readonly IReplicatorGetStatus _client;

        public ReplicatorCommand(IReplicatorGetStatus client)
        {
            _client = client;
        }

        public HttpStatusCodeResult Execute()
        {
            return _client.HttpClientReplicatorResponse();
        }
    }
}
