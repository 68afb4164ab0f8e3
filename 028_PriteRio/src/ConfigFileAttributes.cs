/*
 * Names of the XML root element and attribute from which ConfigFile reads the POS number.
 */
namespace PriteRio
{
    public class ConfigFileAttributes
    {
        public const string GetNodeSetupRoot = "setup";
        public const string GetAttributeSetupPtrRegisterNo = "ptr";
    }
}
