/*
 * Holds Web POS settings as given. Hostname starts null, department code starts at 0, and coupons
 * start disallowed.
 */
namespace Albeno.Pos.Configuration
{
    internal class WposConfiguration : IWposConfiguration
    {
        private string hostname;
        private int departmentCode;
        private bool allowCoupons;

        public string Hostname
        {
            get { return (this.hostname); }
            set { this.hostname = value; }
        }

        public int DepartmentCode
        {
            get { return (this.departmentCode); }
            set { this.departmentCode = value; }
        }

        public bool AllowCoupons
        {
            get { return (this.allowCoupons); }
            set { this.allowCoupons = value; }
        }
    }
}
