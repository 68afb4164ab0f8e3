/*
 * Maps null to an empty string and a boxed int to at least two digits, so 3 becomes "03".
 */
namespace Albeno.HypercomAsseco
{
    internal class InstallmentsNumberConverter : IInstallmentsNumberConverter
    {
        public string Convert(object number)
        {
            if (number == null)
            {
                return string.Empty;
            }

            return string.Format("{0:00}", (int)number);
        }
    }
}
