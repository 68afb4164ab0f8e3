/*
 * Holds a partner search outcome and hands it out as a PartnersResultProxy snapshot. A new
 * PartnersProxy starts reset: status Cancel, no result, pro-forma number 0 and an empty comment.
 * DoSet records a search result with status AcceptDefault and sets the pro-forma number to 0. Each
 * read of PartnersResultProxy builds a new snapshot. Later DoSet or DoReset calls leave the
 * status, result reference and number of a snapshot already taken unchanged.
 */
using System.Windows.Forms;

using Albeno.Pos;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal partial class PartnersProxy
    {
        private Partners.ResultStatusType resultStatus;
        private Albeno.Pos.Search.Result result;
        private long invoiceproFormaNo;

        internal PartnersProxy()
        {
            DoReset();
        }
        /// <summary>
        /// DoSet leaves Comment, BuyerId and BuyerCostCenterId untouched.
        /// </summary>
        internal void DoSet(Albeno.Pos.Search.Result results)
        {
            resultStatus = Partners.ResultStatusType.AcceptDefault;
            result =results;
            invoiceproFormaNo = 0;
        }
        /// <summary>
        /// DoReset clears Comment but keeps BuyerId and BuyerCostCenterId.
        /// </summary>
        internal void DoReset()
        {
            result = null;
            resultStatus = Partners.ResultStatusType.Cancel;
            invoiceproFormaNo = 0;
            Comment = string.Empty;
        }

        public PartnersResultProxy PartnersResultProxy
        {
            get
            {
                return new PartnersResultProxy(resultStatus, result, invoiceproFormaNo);
            }
        }
        public string Comment { get; set; }
        public string BuyerCostCenterId { get; set; }
        public string BuyerId { get; set; }
    }
    /// <summary>
    /// Snapshot with getters only, so its values stay as built.
    /// </summary>
    internal class PartnersResultProxy : IPartnersResultProxy
    {
        private Partners.ResultStatusType resultStatus;
        private Albeno.Pos.Search.Result result;

        private long invoiceproFormaNo;
        /// <summary>
        /// The parameterless form gives the same Cancel, null and 0 state as a reset PartnersProxy.
        /// </summary>
        internal PartnersResultProxy()
        {
            InitReset();
        }
        internal PartnersResultProxy(Partners.ResultStatusType resultStatus, Albeno.Pos.Search.Result result, long invoiceproFormaNo)
        {
            this.resultStatus = resultStatus;
            this.result = result;
            this.invoiceproFormaNo = invoiceproFormaNo;
        }
        private void InitReset()
        {
            resultStatus = Partners.ResultStatusType.Cancel;
            result = null;
            invoiceproFormaNo = 0;
        }
        public Partners.ResultStatusType ResultStatus
        {
            get
            {
                return resultStatus;
            }
        }
        public Albeno.Pos.Search.Result Result
        {
            get
            {
                return result;
            }
        }
        public long InvoiceProFormaNo
        {
            get { return invoiceproFormaNo; }
        }
    }
}
