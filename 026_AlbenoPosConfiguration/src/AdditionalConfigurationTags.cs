/*
 * Defines fixed key strings that all start with "e.", one per setting. Being static readonly
 * fields, they are read at run time rather than copied into callers as constants would be.
 */
namespace Albeno.Pos.Configuration
{
    public class AdditionalConfigurationTags
    {
        public static readonly string TAG_VPFR_PAK = "e.Pak";
        public static readonly string TAG_VPFR_SERIAL = "e.Serial";
        public static readonly string TAG_VPFR_TIMEOUT = "e.VpfrTimeOut";
        public static readonly string TAG_VPFR_PROXY = "e.Proxy";
        public static readonly string TAG_VPFR_PROXY_USER = "e.ProxyUser";
        public static readonly string TAG_VPFR_PROXY_PASSWORD = "e.ProxyPassword";
        public static readonly string TAG_VPFR_SDCTypeDefault = "e.SDCTypeDefault";
    }
}
