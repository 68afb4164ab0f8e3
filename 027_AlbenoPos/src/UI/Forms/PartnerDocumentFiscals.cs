/*
 * Holds the outcome of a ManageFiscals call, set once in the constructor with no setters. It
 * carries the advance fiscal manager, the receipt fiscal parameter (null on the early exits), any
 * errors and the embassy slip handler.
 */
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    internal class PartnerDocumentFiscals : IPartnerDocumentFiscals
    {
        private IAdvanceFiscalManager advancedFiscalManager;
        private ReceiptFiscalParameter receiptFiscalParameters;
        private Errors error;
        private IEmbassiesNonFiscal embassyNonFiscal;

        internal PartnerDocumentFiscals(IAdvanceFiscalManager advancedFiscalManager, ReceiptFiscalParameter receiptFiscalParameters, Errors error, IEmbassiesNonFiscal embassyNonFiscal)
        {
            this.advancedFiscalManager = advancedFiscalManager;
            this.receiptFiscalParameters = receiptFiscalParameters;
            this.error = error;
            this.embassyNonFiscal = embassyNonFiscal;
        }
        public IAdvanceFiscalManager AdvancedFiscalManager
        {
            get
            {
                return advancedFiscalManager;
            }
        }

        public ReceiptFiscalParameter ReceiptFiscalParameters
        {
            get
            {
                return receiptFiscalParameters;
            }
        }
        public Errors Error
        {
            get
            {
                return error;
            }
        }

        /// <summary>
        /// Hands the draft to the embassy handler with a null second argument. Every ManageFiscals
        /// path shown passes a non-null handler, so this call has a target.
        /// </summary>
        public void PrintSlip(Draft draft)
        {
            embassyNonFiscal.PrintNonFiscal(draft, null);
        }

    }
}
