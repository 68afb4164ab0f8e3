using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace SYVEREL.Common
{
    /// <summary>
    /// RETURN VALUES: /fiscalize
    /// requested by – ID of the cash register,
    /// date and time – machine time of the device will be shown at the bottom of the receipt in format dd.mm.yyyy., hh:mm:ss
    /// invoice counter – invoice counter is TIN[delimiter]BusinessUnitCode[delimiter]InvoiceType[delimiter]TransactionType[delimiter]IncrementalInvoiceCounter(e.g.86677988 / pos610tg/1 / TransactionType + IncrementalInvoiceCounter or e.g. 68689463/pos610tg/InvoiceType+TransactionType+IncrementalInvoiceCounter
    /// invoice counter extension – digitally signed(SuV + SuC) encoded
    /// invoice number – invoice number with business unit
    /// taxes – all items merged in tax categories: name of the category, rate and amount
    /// total ammount – sum of the item totals
    /// verification url – string combined from TIN, DTCode, IC IV and RSuS
    /// verification qr code – code that will be printed on invoice
    /// journal – additional fiscalization information, for specific business units
    /// (VAT, PLU, DEP, RMP, etc…)
    /// messages – note to the user (“OK”,”Successful” etc.)
    /// signedBy – authentication provider
    /// encryptedInternalData – value of the IED
    /// signature – signature of invoice data
    /// totalCounter – the number of the invoice since the installation of fiscal device
    /// transactionTypeCounter – the number of the invoice of marked type since the installation of
    /// fiscal device
    /// businessName – the buyers name
    /// tin – buyers tax identification number
    /// locationName – business units name
    /// address – buyers address
    /// district – buyers district
    /// mrc – machine registration code
    /// </summary>
    public class InvoiceFiscalizationResponse
    {
        /// <summary>
        /// One row per tax category and rate label as merged from the invoice items.
        /// </summary>
        public class TaxItem
        {
            public int categoryType { get; set; }
            public string label { get; set; }
            public decimal rate { get; set; }
            public decimal amount { get; set; }
            public string categoryName { get; set; }
        }

        public string requestedBy { get; set; }

        /// <summary>
        /// Device time of signing, per the field list above.
        /// </summary>
        public DateTime sdcDateTime { get; set; }

        public string invoiceCounter { get; set; }

        public string invoiceCounterExtension { get; set; }

        public string invoiceNumber { get; set; }

        public List<TaxItem> taxItems { get; set; }

        public string verificationUrl { get; set; }

        public string verificationQRCode { get; set; }

        public string journal { get; set; }

        public string messages { get; set; }

        public string signedBy { get; set; }

        public string encryptedInternalData { get; set; }

        public string signature { get; set; }

        /// <summary>
        /// Unsigned, so these counters can never be negative.
        /// </summary>
        public UInt64 totalCounter { get; set; }

        public UInt64 transactionTypeCounter { get; set; }

        public decimal totalAmount { get; set; }

        //---- added second level fields -------

        /// <summary>
        /// (same as taxGroupRevision) ID grupe poreskih stopa trenutno aktivne u SDC
        /// </summary>
        public int taxGroupRevision { get; set; }

        /// <summary>
        /// (same as businessName) Poslovno ime Prodajnog mesta
        /// </summary>
        public string businessName { get; set; }

        /// <summary>
        /// (same as tin) TIN prodajnog mesta
        /// </summary>
        public string tin { get; set; }

        /// <summary>
        /// (same as locationName) Naziv lokacije prodajnog mesta
        /// </summary>
        public string locationName { get; set; }

        /// <summary>
        /// (same as address) Adresa prodajnog mesta
        /// </summary>
        public string address { get; set; }

        /// <summary>
        /// (same as district) Okrug prodajnog mesta
        /// </summary>
        public string district { get; set; }

        /// <summary>
        /// (DODAVANJE TAGA) Machine Registration Code (Interni jedinstveni ID svake SDC)
        /// </summary>
        public string mrc { get; set; }

    }
}
