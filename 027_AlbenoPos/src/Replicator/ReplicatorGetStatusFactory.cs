/*
 * Returns the live replicator client only when the configuration is complete; otherwise it returns
 * a no-op client that always reports 200 OK.
 */
namespace Albeno.Pos.Replicator
{
    public class ReplicatorGetStatusFactory
    {
        internal static IReplicatorGetStatus Create(IReplicatorConfiguration configuration, string json)
        {
            if (configuration.HasConfiguration)
            {
                return new ReplicatorGetStatus(configuration, json);
            }
            else
            {
                return new ReplicatorNull();
            }
        }

    }
}
