
/*
 * Internal contract for setting the user device name and switching LPFRLicencing by flag.
 */
namespace ESIR_API
{
    internal interface IEsirDataManager
    {
        void SetUserDeviceName(string buffer);
        void LPFRLicencing(bool activate);
    }
}
