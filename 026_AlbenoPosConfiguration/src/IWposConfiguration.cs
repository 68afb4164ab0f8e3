/*
 * Web POS settings: host name, department code, and whether coupons are allowed.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Web POS configuration.
    /// </summary>
    public interface IWposConfiguration
    {
        string Hostname { get; set; }

        int DepartmentCode { get; set; }

        bool AllowCoupons { get; set; }
    }
}
