/*
 * Holds the SPOS hostname and an integer department code behind plain get/set properties. The code
 * is 0 until set.
 */
namespace Albeno.Pos.Configuration
{
    class SposConfiguration : ISposConfiguration
    {
        private string hostname;

        public string Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }

        private int departmentCode;

        public int DepartmentCode
        {
            get { return departmentCode; }
            set { departmentCode = value; }
        }
    }
}
