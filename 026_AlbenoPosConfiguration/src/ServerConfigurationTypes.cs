/*
 * Holds the two accepted server type strings; ServerConfigurationCheckUp returns true only for an
 * exact, case-sensitive match with one of them.
 */
namespace Albeno.Pos.Configuration
{
    public static class ServerConfigurationTypes
    {
        public const string Sql = "sql";
        public const string EpSignal = "webservice";

        public static bool ServerConfigurationCheckUp(string type)
        {
            if (type == Sql || type == EpSignal)
                return true;
            else return false;
        }
    }
}
