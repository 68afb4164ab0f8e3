/*
 * Settings read by the client: the service root address, the per-request timeout in milliseconds
 * and the login credentials.
 */
namespace ProfitAppAPIv2
{
    public interface IProfitAppConfiguration
    {
        string PrimaryUrl { get; set; }
        int TimeOutMillisec { get; set; }
        string UserName { get; set; }
        string PassWord { get; set; }
    }
}
