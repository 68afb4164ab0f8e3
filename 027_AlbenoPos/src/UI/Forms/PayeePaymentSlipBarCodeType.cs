namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Payment slip barcode kinds numbered 6947 to 6952, plus NONE, written 0000000, which equals
    /// zero.
    /// </summary>
    internal enum PayeePaymentSlipBarCodeType
    { 
        TELENOR = 6947,
        INFOSTAN = 6948,
        EPS = 6949,
        POSTA_NET = 6950,
        ORION_TELEKOM = 6951,
        JKP_INFORMATIKA = 6952,
        NONE = 0000000
    }
}
