namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Numbers buyer cost center id kinds in groups of tens, 10–11, 20–21, 30–33 and 40, with
    /// CELA_LISTA at 0.
    /// </summary>
    internal enum BuyerCostCenterIdType
    {
        CELA_LISTA = 0,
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
