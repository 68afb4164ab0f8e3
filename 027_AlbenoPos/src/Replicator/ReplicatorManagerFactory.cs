/*
 * Builds the replicator manager for a host from four static settings of the host's point: address,
 * insert method, authorization key and timeout in milliseconds. When the configuration reports
 * that it has settings, a working manager is returned; otherwise a ReplicatorManagerNull, so
 * callers get a non-null manager in both cases.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Replicator
{
    internal class ReplicatorManagerFactory
    {
        internal static IReplicatorManager Create(Host host)
        {
            string replicatorAddress = host.User.Point.StaticItems.GetString(StaticItemType.ReplicatorAddress);
            string replicatorInsertMethod = host.User.Point.StaticItems.GetString(StaticItemType.ReplicatorInsertMethod);
            string replicatorAuthorizationKey = host.User.Point.StaticItems.GetString(StaticItemType.ReplicatorAuthorizationKey);
            int replicatorTimeoutMs = host.User.Point.StaticItems.GetInteger(StaticItemType.ReplicatorTimeoutMs);

            IReplicatorConfiguration replicatorConfiguration = new ReplicatorConfiguration(replicatorAddress, replicatorTimeoutMs, replicatorInsertMethod, replicatorAuthorizationKey);
            if (replicatorConfiguration.HasConfiguration)
            {
                // The authorization key appears as *** when present and as an empty string when
                // absent, so this log never shows its value.
                OnLogger.OnDebugLog(string.Format("ReplicatorManagerFactory -> ReplicatorConfiguration: address: {0}, insertMethod: {1}, authorizationKey: {2}, timeout: {3}", replicatorAddress, replicatorInsertMethod, string.IsNullOrEmpty(replicatorAuthorizationKey) ? string.Empty : "***", replicatorTimeoutMs));
                return new ReplicatorManager(host, replicatorConfiguration);    
            }

            OnLogger.OnDebugLog("ReplicatorManagerFactory -> ReplicatorManagerNull()");
            return new ReplicatorManagerNull();
        }
    }}
