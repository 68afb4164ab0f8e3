/*
 * Chooses how voiding a receipt is confirmed. When StornoCelogRacuna is false,
 * PermitOnVoidReceiptDefault asks for confirmation with a Permit prompt that shows the backs
 * total. When it is true, PermitOnVoidReceiptFull lists every voided item in a ListDialog with the
 * receipt id and total, and returns the dialog's result. Both return Abort without showing
 * anything when there is nothing to confirm. DoResetButtons tells callers whether Reset acts: the
 * default variant's Reset does nothing, while the full variant calls OnReset on the given Digits.
 */
using System.Windows.Forms;
using Albeno.Pos.Devices;
using System;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    class PermitOnVoidReceiptFactory
    {
        internal static IPermitOnVoidReceipt Create(IWin32Window owner, IFiscal fiscal, BackCollection backsVoids,
                                                  string receiptBacksId, decimal totalBacks, bool StornoCelogRacuna)
        {
            if (!StornoCelogRacuna)
            {
                return new PermitOnVoidReceiptDefault(owner, fiscal, backsVoids);
            }
            return new PermitOnVoidReceiptFull(owner, backsVoids, receiptBacksId, totalBacks);
        }
    }

    class PermitOnVoidReceiptDefault : IPermitOnVoidReceipt
    {
        IWin32Window owner;
        IFiscal fiscal;
        BackCollection backs;

        internal PermitOnVoidReceiptDefault(IWin32Window owner, IFiscal fiscal, BackCollection backs)
        {
            this.owner = owner;
            this.fiscal = fiscal;
            this.backs = backs;
        }
        #region IPermitOnVoidReceipt Members

        public DialogResult Permit()
        {
            // A zero or negative total aborts before any prompt is shown.
            if (backs.Total <= 0) return DialogResult.Abort;
            // With RoundTotalOnPayment the total is first rounded to whole units, midpoints away
            // from zero, then shown with two decimals. For example, 12.50 is shown as 13.00 with
            // rounding and as 12.50 without.
            bool result = Albeno.Pos.UI.Forms.Permit.Show(owner, Strings.List[88],
                                      fiscal.RoundTotalOnPayment
                                          ? Decimal.Round(backs.Total, 0, MidpointRounding.AwayFromZero).ToString(
                                              "N2", Formats.Digits.LocalFull)
                                          : backs.Total.ToString("N2", Formats.Digits.LocalFull));
            // A declined prompt maps to No and an accepted one to Yes.
            if (!result) return DialogResult.No;
            return DialogResult.Yes;
        }

        public void Reset(Digits digitsBacks)
        {
        }

        public bool DoResetButtons
        {
            get { return false; }
        }

        #endregion
    }

    class PermitOnVoidReceiptFull : IPermitOnVoidReceipt
    {
        IWin32Window owner;
        string receiptBacksId;
        decimal totalBacks;
        ResultCollection results = new ResultCollection();

        internal PermitOnVoidReceiptFull(IWin32Window owner, BackCollection backsVoids, string receiptBacksId, decimal totalBacks)
        {
            this.owner = owner;
            this.receiptBacksId = receiptBacksId;
            this.totalBacks = totalBacks;
            // Rows are numbered from 1. Each row shows the count with three decimals, " x ", then
            // PriceOff with two decimals, so count 2 and price 3.5 give "2.000 x 3.50", with
            // separators taken from Formats.Digits.LocalFull.
            for (int i = 0; i < backsVoids.Count; i++)
            {
                results.Add(new Result(i + 1, i + 1, backsVoids[i].Name,
                            backsVoids[i].Count.ToString("N3", Formats.Digits.LocalFull) + " x " + backsVoids[i].PriceOff.ToString("N2", Formats.Digits.LocalFull)));
            }
        }
        #region IPermitOnVoidReceipt Members

        public DialogResult Permit()
        {
            // Checked against the built rows, so an empty backsVoids aborts without opening a
            // dialog.
            if (results.Count == 0) return DialogResult.Abort;
            // The title puts the receipt id in brackets after the uppercased text, following the
            // "{1}: [{0}]" pattern.
            using (ListDialog listDialog = new ListDialog(string.Format("{1}: [{0}]", receiptBacksId, Strings.List[848].ToUpper()),
                                      Strings.List[525] + " " + totalBacks.ToString("N2", Formats.Digits.LocalFull),
                                      Strings.List[849].ToLower(), results))
            {
                listDialog.ShowDialog(owner);
                // Result is read before the using block disposes the dialog.
                return listDialog.Result;
            }
        }

        public void Reset(Digits digitsBacks)
        {
            digitsBacks.OnReset();
        }

        public bool DoResetButtons
        {
            get { return true; }
        }

        #endregion
    }
}
