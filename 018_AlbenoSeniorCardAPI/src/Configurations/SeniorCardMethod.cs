/*
 * Header values used by the client: JSON Accept type and Bearer scheme.
 */
namespace Albeno.SeniorCardAPI.Configurations
{
    internal class SeniorCardMethod
    {
        internal const string MediaTypeParameter = "application/json";
        internal const string BearerParameter = "Bearer";
    }
}
