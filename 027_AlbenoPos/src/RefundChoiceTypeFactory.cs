/*
 * Decides how a refund proceeds by asking the operator and returns the decision wrapped in a
 * read-only RefundChoiceTypeManager. A sector with no BacksDocumentBill entries gets the basic
 * model, where a Permit form appears only in one fiscal and payment case. Otherwise an extended
 * list of numbered choices is offered. Bill choices pass a deposit check first, and the two
 * document-via-bill variants also carry the sectors available for refund.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class RefundChoiceTypeFactory
    {
        private static string caption = "MODEL POVRATA RAČUNA";
        internal static IRefundChoiceType RefundChoice(Host host, Albeno.Pos.Devices.IFiscal fiscal, Albeno.Pos.Devices.Deposit deposit, SetBacksReturnedGoods returnedGoods, IWin32Window owned)
        {
            // An empty BacksDocumentBill collection selects the basic model; any entry switches to
            // the extended list.
            if (host.User.Point.Sector.BacksDocumentBill.Count == 0)
            {
                return CreateBasicModel(host, fiscal, deposit, returnedGoods, owned);
            }
            return CreateExtendedModel(host, fiscal, deposit, returnedGoods, owned);
        }
        private static IRefundChoiceType CreateBasicModel(Host host, Albeno.Pos.Devices.IFiscal fiscal, Albeno.Pos.Devices.Deposit deposit, SetBacksReturnedGoods returnedGoods, IWin32Window owned)
        {
            // The result starts as Ok, so when the Permit form is not shown the method goes
            // straight to the bill refund path.
            ThreeStateResultType threeStateResultType = ThreeStateResultType.Ok;
            Permit permitForm = new Permit(caption, "", true);
            permitForm.EnableSpecial(456);
            permitForm.CustomButtonText(632, 133);
            permitForm.StartPosition = FormStartPosition.CenterScreen;
            // The form appears only for a TmSrb device, a sector with at least one BacksDocumentBo
            // entry and a payment id of 6; for example, payment id 5 skips the form and yields
            // Bill or Cancel from the deposit check.
            if ((fiscal is Albeno.Pos.Devices.TmSrb) && (host.User.Point.Sector.BacksDocumentBo.Count > 0) && (returnedGoods.BacksPaymentId == 6))
            {
                permitForm.ShowDialog(owned);
                threeStateResultType = permitForm.Result;
            }
            if (threeStateResultType == ThreeStateResultType.Cancel)
            {
                return new RefundChoiceTypeManager(RefundChoiceType.Cancel);
            }
            else if (threeStateResultType == ThreeStateResultType.Special)
            {
                // The form's special button maps to the document refund.
                return new RefundChoiceTypeManager(RefundChoiceType.Document);
            }
            else
            {
                // Bill refunds are allowed only when the deposit validation returns no error;
                // otherwise the error is shown and Cancel is returned.
                IRefundPaymentDepositStatus refundDepositStatus = new RefundPaymentDepositReceiptStatus(deposit);
                Errors errors = refundDepositStatus.Validate();
                if (errors != null)
                {
                    Albeno.Pos.UI.Forms.Message.Show(owned, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[127], errors.Message);
                    return new RefundChoiceTypeManager(RefundChoiceType.Cancel);
                }
                return new RefundChoiceTypeManager(RefundChoiceType.Bill);
            }
        }
    /// <summary>
    /// Builds the choice list from the sectors available for refund and the same fiscal condition
    /// that the basic model uses.
    /// </summary>
    private static IRefundChoiceType CreateExtendedModel(Host host, Albeno.Pos.Devices.IFiscal fiscal, Albeno.Pos.Devices.Deposit deposit, SetBacksReturnedGoods returnedGoods, IWin32Window owned)
    {
        RefundChoiceType refundChoiceType = RefundChoiceType.Cancel;
        Search.ResultCollection resultsSector = new Search.ResultCollection();
        Errors errSector = host.GetAvailableSectorRefund(resultsSector);
        // A sector lookup error is shown but does not stop the method; resultsSector then holds
        // whatever the host added, so option 4 may be absent.
        if (errSector != null)
        {
            Albeno.Pos.UI.Forms.Message.Show(owned, Albeno.Pos.UI.Strings.List[0], errSector.Message, string.Empty);
        }
        IList<BacksChoice> backsChoices = new List<BacksChoice>();
        // Ids 1 and 3 are always offered; id 2 follows the basic model's Permit condition and id 4
        // needs more than one refund sector. For example, a non-TmSrb device with three sectors
        // shows ids 1, 3 and 4.
        backsChoices.Add(new BacksChoice() { Id = 1, Name = Albeno.Pos.UI.Strings.List[133] });
        if ((fiscal is Albeno.Pos.Devices.TmSrb) && (host.User.Point.Sector.BacksDocumentBo.Count > 0) && (returnedGoods.BacksPaymentId == 6))
        {
            backsChoices.Add(new BacksChoice() { Id = 2, Name = Albeno.Pos.UI.Strings.List[974] });
        }
        backsChoices.Add(new BacksChoice() { Id = 3, Name = Albeno.Pos.UI.Strings.List[975] });
        if (resultsSector.Count > 1)
        {
            backsChoices.Add(new BacksChoice() { Id = 4, Name = Albeno.Pos.UI.Strings.List[977] });
        }
        using (BacksChoices backsChoicesFrm = new BacksChoices(976, backsChoices))
        {
            backsChoicesFrm.ShowDialog();
            // Cancelling, or a code other than 1 to 4, leaves the choice at Cancel.
            if (backsChoicesFrm.Result != ThreeStateResultType.Cancel)
            {
                if (backsChoicesFrm.SelectedCode == "1")
                {
                    refundChoiceType = RefundChoiceType.Bill;
                }
                if (backsChoicesFrm.SelectedCode == "2")
                {
                    refundChoiceType = RefundChoiceType.Document;
                }
                if (backsChoicesFrm.SelectedCode == "3")
                {
                    refundChoiceType = RefundChoiceType.DocumentViaBill;
                }
                if (backsChoicesFrm.SelectedCode == "4")
                {
                    refundChoiceType = RefundChoiceType.DocumentViaBillSectorSelection;
                }
            }
        }
        if (refundChoiceType == RefundChoiceType.Cancel)
        {
            return new RefundChoiceTypeManager(RefundChoiceType.Cancel);
        }
        else if (refundChoiceType == RefundChoiceType.Document)
        {
                return new RefundChoiceTypeManager(RefundChoiceType.Document);
            }
            else if (refundChoiceType == RefundChoiceType.DocumentViaBillSectorSelection || refundChoiceType == RefundChoiceType.DocumentViaBill)
            {
                // Only these two variants carry the sector list; the other results get an empty
                // collection from the one-argument constructor.
                return new RefundChoiceTypeManager(refundChoiceType, resultsSector);
            }
            else
            {
                // The bill path repeats the deposit check used in the basic model.
                IRefundPaymentDepositStatus refundDepositStatus = new RefundPaymentDepositReceiptStatus(deposit);
                errSector = refundDepositStatus.Validate();
                if (errSector != null)
                {
                    Albeno.Pos.UI.Forms.Message.Show(owned, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[127], errSector.Message);
                    return new RefundChoiceTypeManager(RefundChoiceType.Cancel);
                }
                return new RefundChoiceTypeManager(RefundChoiceType.Bill);
            }
        }
    }

    /// <summary>
    /// Result holder: both values are set in the constructor and exposed read-only.
    /// </summary>
    internal class RefundChoiceTypeManager : IRefundChoiceType
    {
        private RefundChoiceType refundChoiceType;
        private Search.ResultCollection resultsSector;
        internal RefundChoiceTypeManager(RefundChoiceType refundChoiceType, Search.ResultCollection resultsSector)
        {
            this.refundChoiceType = refundChoiceType;
            this.resultsSector = resultsSector;
        }
        /// <summary>
        /// Supplies an empty sector collection so ResultsSector is not null for choices that carry
        /// no sectors.
        /// </summary>
        internal RefundChoiceTypeManager(RefundChoiceType refundChoiceType) : this(refundChoiceType, new Search.ResultCollection()) { }

        public RefundChoiceType RefundChoice
        {
            get
            {
                return this.refundChoiceType;
            }
        }
        public Search.ResultCollection ResultsSector
        {
            get
            {
                return this.resultsSector;
            }
        }
    }
}
