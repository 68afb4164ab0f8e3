/*
 * Holds a flat set of settings, made of strings and one integer timeout, with no behaviour beyond
 * one computed check.
 */
namespace Albeno.Pos.Configuration
{
    public class AdditionalConfigurationEsir
    {
        public string Pak { get; set; }
        public string Serial { get; set; }
        public string Proxy { get; set; }
        public int VpfrTimeout { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
        public string SdcTypeDefault { get; set; }

        /// <summary>
        /// True as soon as any single field is set, meaning any non-empty string or a timeout above
        /// zero. For example, all strings null with VpfrTimeout 0 gives false, while only
        /// VpfrTimeout 30 gives true.
        /// </summary>
        public bool CheckConfiguration => !string.IsNullOrEmpty(Pak)
                                          || !string.IsNullOrEmpty(Serial)
                                          || !string.IsNullOrEmpty(Proxy)
                                          || !string.IsNullOrEmpty(ProxyUserName)
                                          || !string.IsNullOrEmpty(ProxyPassword)
                                          || !string.IsNullOrEmpty(SdcTypeDefault)
                                          || VpfrTimeout > 0;
    }
}
