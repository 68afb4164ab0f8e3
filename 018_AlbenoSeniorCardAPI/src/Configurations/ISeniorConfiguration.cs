/*
 * Settings contract for the card-status client: base URL, timeout, path segment, bearer token.
 */
namespace Albeno.SeniorCardAPI.Configurations
{
    public interface ISeniorConfiguration
    {
        string PrimaryUrl { get; }

        int TimeOutMillisec { get; }

        string GetBenefitCard { get; }

        string Token { get; }
    }
}
