namespace Albeno.Pos.UtilityBillPayment
{
    /// <summary>
    /// The HUB3 message sent to the utility bill payment server; XMLER.XmlEncoding picks its
    /// encoding from it.
    /// </summary>
    internal enum XDocumentType
    {
        ProveraNaloga,
        IzvrsenjeSesije,
        StornoSesije,
        StornoNalogaSesije,
        EchoTest
    }
}
