/*
 * Buyer cost-center identifier kinds with fixed numeric codes; NULL equals zero, the default of
 * any unset field.
 */
namespace ESIR_API
{
    public enum BuyerCostCenterIdType
    {
        NULL = 0,
        Broj_ZPPPDV = 10,
        Broj_obrasca_ref = 11,
        Broj_SNPDV = 20,
        Broj_LNPDV = 21,
        Broj_PPOPDV = 30,
        Broj_ZPPOPDV = 31,
        Broj_MPPOPDV = 32,
        Broj_IPPOPDV = 33,
        BrojJednonamenskogVaucera = 40
    }
}
