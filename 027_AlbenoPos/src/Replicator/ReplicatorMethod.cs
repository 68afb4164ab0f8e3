/*
 * Constants for the JSON media type and the Bearer authorization scheme.
 */
namespace Albeno.Pos.Replicator
{
    internal class ReplicatorMethod
    {
        internal const string MediaTypeParameter = "application/json";
        internal const string BearerParameter = "Bearer";
    }
}
