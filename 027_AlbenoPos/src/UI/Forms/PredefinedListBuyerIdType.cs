/*
 * Declares the same buyer identification codes with the same explicit numbers: 0, then 10–16,
 * 20–23, 30–36 and 40. Because every value is explicit, reordering or inserting members leaves
 * existing numbers unchanged.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum PredefinedListBuyerIdType
    {
        CELA_LISTA = 0,
        PIB_KUPCA = 10,
        JMBG = 11,
        PIB_I_JBKJS_KUPCA = 12,
        BROJ_PENZIONERSKE_KARTICE = 13,
        PIB_PRAVNOLICE = 14,
        FIZICKO_LICE_U_PDV_JMBG = 15,
        BROJ_POLJOPRIVREDNOG_GAZDINSTVA = 16,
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
        BROJ_LK_PO_ODLUCI = 36,
        PIB_STRANI_TIN = 40,
    }
}
