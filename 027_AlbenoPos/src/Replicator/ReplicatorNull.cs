/*
 * No-op client that sends nothing and always reports 200 OK with empty text, so nothing is queued
 * for retry.
 */
using System.Net;

namespace Albeno.Pos.Replicator
{
    public class ReplicatorNull : IReplicatorGetStatus
    {
        public HttpStatusCodeResult HttpClientReplicatorResponse()
        {
            return new HttpStatusCodeResult(HttpStatusCode.OK, string.Empty);
        }
    }
}
