/*
 * Holds the two Kpos settings, a department code and a discount percent, as plain integer
 * properties with no range checks.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// KposConfiguration
    /// </summary>
    class KposConfiguration : IKposConfiguration
    {
        int departmentCode;
        int discountPercent;

        public int DepartmentCode
        {
            get { return departmentCode; }
            set { departmentCode = value; }
        }
        public int DiscountPercent
        {
            get { return discountPercent; }
            set { discountPercent = value; }
        }
    }
}
