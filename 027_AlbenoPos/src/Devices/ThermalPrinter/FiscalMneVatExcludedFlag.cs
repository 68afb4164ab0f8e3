namespace Albeno.Pos.Devices.ThermalPrinter {

    /// <summary>
    /// A Montenegro receipt is VAT excluded when its partner on the document is exempt from VAT,
    /// the same test EndOfReceiptFooterTextParamWrapper makes for the footer.
    /// </summary>
    internal class FiscalMneVatExcludedFlag : IVatExcludedFlag {
        private readonly ReceiptsStatistics statistics;

        internal FiscalMneVatExcludedFlag(ReceiptsStatistics statistics) {
            this.statistics = statistics;
        }

        public bool VatExcluded() {
            return statistics.PartnerInfoOnDocument != null && statistics.PartnerInfoOnDocument.IsExemptVat;
        }
    }
}
