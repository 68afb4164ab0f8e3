/*
 * Read-only holder of the data a refund fiscalization starts from: the reference receipt number
 * (Jikr), its date, the buyer PIB and the validator type used when asking for a buyer id. Values
 * are set once in the constructor and exposed through getters, and the fiscalization helpers copy
 * them into their own fields.
 */
using System;
using ESIR_API.Fiscals;

namespace Albeno.Pos.UI.Forms
{
    internal class FiscalizationBuyerIdParameters : IFiscalizationBuyerIdParameters
    {
        private String jikr;
        /// <summary>
        /// Not nullable, so the helpers' nullable reference date always gets a value from this
        /// type.
        /// </summary>
        private DateTime dateTimeReference;
        private String pib;
        private InvoiceRequestValidatorType invoiceRequestValidatorType;

        internal FiscalizationBuyerIdParameters(String jikr, DateTime dateTimeReference, String pib, InvoiceRequestValidatorType invoiceRequestValidatorType)
        {
            this.jikr = jikr;
            this.dateTimeReference = dateTimeReference;
            this.pib = pib;
            this.invoiceRequestValidatorType = invoiceRequestValidatorType;
        }

        public String Jikr
        {
            get { return jikr; }
        }

        public DateTime DateTimeReference
        {
            get { return dateTimeReference; }
        }

        public String Pib
        {
            get { return pib; }
        }

        public InvoiceRequestValidatorType ValidatorType
        {
            get { return invoiceRequestValidatorType; }
        }
    }
}
