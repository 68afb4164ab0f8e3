/*
 * Buyer identifier kinds, each pinned to an explicit code so int casts keep these numbers; NULL is
 * zero, the default.
 */
namespace ESIR_API
{
    public enum BuyerIdType
    {
        NULL = 0,
        PIB_KUPCA = 10,
        JMBG = 11,
        BROJ_LK = 20,
        BROJ_IZBEGLICKE_LEG = 21,
        EBS = 22,
        PASOS_DOMACI = 23,
        PASOS_STRANI = 30,
        BROJ_DIPL_LEG = 31,
        BROJ_LK_MDK = 32,
        BROJ_LK_MNE = 33,
        BROJ_LK_ALB = 34,
        BROJ_LK_BIH = 35,
        PIB_STRANI_TIN = 40
    }
}
