using System.Net;

namespace Albeno.Pos.Configurator.Configurations
{
    internal static class ConfigurationValidator
    {
        /// <summary>
        /// True for "address:port" with an IPv4 address and a port from 1 to 65535.
        /// </summary>
        public static bool IsValidIpAndPort(string text)
        {
            IPAddress address;
            int port;
            string[] parts = (text ?? string.Empty).Split(':');
            return parts.Length == 2 && parts[0].Split('.').Length == 4 && IPAddress.TryParse(parts[0], out address)
                && int.TryParse(parts[1], out port) && port > 0 && port < 65536;
        }
    }
}
