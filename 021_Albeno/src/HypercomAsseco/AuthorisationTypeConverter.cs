/*
 * Turns an AuthorisationType into its numeric value padded to at least two digits, so 5 becomes
 * "05" and 12 stays "12".
 */
namespace Albeno.HypercomAsseco
{
    internal class AuthorisationTypeConverter : IAuthorisationTypeConverter
    {
        public string Convert(AuthorisationType authorisation)
        {
            return string.Format("{0:00}", (int)authorisation);
        }
    }
}
