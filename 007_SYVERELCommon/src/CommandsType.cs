/*
 * Command codes with explicit values; 3 and 6 have no name in this enum.
 */
namespace SYVEREL.Common
{
    public enum CommandsType
    {
        AllTaxRates = 0,
        UpdateNTPServiceUrl = 1,
        UpdateVerificationURL = 2,
        TaxCorePublicKey = 4,
        EndProofOfAudit = 5,
        TaxCoreConfiguration = 7,
        SecureElementCommand = 8,
    }
}
