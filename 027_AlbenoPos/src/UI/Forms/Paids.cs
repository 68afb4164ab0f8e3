/*
 * Collects the payments that settle one receipt total. The operator picks cash, card or cheque
 * mode (Ptr 0, 1 or 2), then either types an amount into paidPaids through the digitsPaids keypad
 * or scans a voucher code into the silent buffer. Each accepted Payment is appended to the
 * paidsPaids list control, whose Header holds the amount due. Before a payment is added, its
 * submethod limits and the cashback that card and cheque overpayment would cause are checked
 * through Back and CheckCashback against the drawer deposit; terminal card sales, ProfitApp
 * cancels and online voucher reservations are reversed on delete. The SCO constructors book
 * PaymentTypeSCO amounts, given in hundredths, without operator input, and DALISCO keeps the
 * button-state logic out of their way. InitializeComponent must run before any control is touched,
 * and callers read Result after the form closes.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Ixnenor.Cs300.Core;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.ProfitApp;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Graphics;
    using ProfitAppAPIv2;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Linq;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Digits = Albeno.Pos.Formats.Digits;
    using Point = System.Drawing.Point;

    /// <summary>
    /// Payment form that passes itself (this) into EftPayment, InstantPayment and
    /// ValidateInternalCardSAP; its public ValidateCashback applies to their amounts the same
    /// cashback rule used for manual card and cheque entries.
    /// </summary>
    internal class Paids : Base, IPaymentValidator
    {
        /// <summary>
        /// Whether the customer has a registered loyalty card. Submethods flagged
        /// LoyaltyConditioned are refused while this is false, in manual entry, tax insertion,
        /// voucher scans and internal-card payments alike.
        /// </summary>
        private readonly bool registeredLoyalty;
        private readonly Draft draft;
        /// <summary>
        /// When true, a manually entered amount that would push the listed total above
        /// paidsPaids.Header is refused with message 330, so overpayment cannot be typed in;
        /// scanned vouchers are capped separately in Silent.
        /// </summary>
        private readonly bool border;
        /// <summary>
        /// Child dialog currently shown modally (Tags, InstantPayment). It is set just before
        /// ShowDialog and cleared after it; while it is non-null, OnBuffer forwards scanner input
        /// to it instead of treating the input as a voucher code.
        /// </summary>
        private Base buffer;
        /// <summary>
        /// Drawer deposit. CheckCashback rejects any cashback larger than its Status, because that
        /// change would have to come out of the drawer.
        /// </summary>
        private readonly Albeno.Pos.Devices.Deposit deposit;
        private readonly Albeno.Pos.Hosts.Host host;
        private readonly IPosTerminal posTerminal;
        private readonly Albeno.Pos.Devices.IFiscal printer;
        /// <summary>
        /// Maximum number of integer digits an amount may have, enforced by PaidHeader. It is a
        /// different value from paidsPaids.Header, which is the amount due.
        /// </summary>
        private readonly int paidHeader;
        /// <summary>
        /// Payment list handed back through Result. It stays null until buttonOk_Clicked copies
        /// paidsPaids.List, or until a card SCO constructor copies a non-empty list.
        /// buttonEnd_Clicked and OnEscape validate it as it stands.
        /// </summary>
        private PaymentCollection result;
        /// <summary>
        /// Scan-mode buffer. Null means keypad input goes to digitsPaids. An empty or partial
        /// string means the selected submethod expects a scanned code: digits, letters and scanner
        /// buffers collect here until Silent interprets them and resets the buffer to empty.
        /// </summary>
        private string silent;
        /// <summary>
        /// Loyalty vouchers accepted while this form is open. CheckVoucherAdded consults the list
        /// so the same voucher cannot be applied twice, and buttonDelete_Clicked removes a voucher
        /// when its payment is deleted.
        /// </summary>
        private readonly System.Collections.Generic.IList<LoyaltyVoucher> usedLoyaltyVouchers;
        /// <summary>
        /// Kept equal to buttonEnd.Enabled by SetExitEnabled. It is cleared once an EFT payment is
        /// listed, so the receipt cannot be abandoned with a charged card, and it is set again when
        /// no EFT payment remains.
        /// </summary>
        private bool exitEnabled;
        /// <summary>
        /// Tax-exemption payment supplied by the payment implementer. pushReceipt_PushChanged
        /// re-adds it through AddPaymentTaxValue instead of inserting a plain cash tax payment.
        /// </summary>
        private Payment paymentTaxValue;
        private Panel panelPaids;
        private Panel holderPaids;
        private Albeno.Pos.UI.Controls.Digits digitsPaids;
        private Albeno.Pos.UI.Controls.Push pushCheque;
        private Albeno.Pos.UI.Controls.Push pushCard;
        private Albeno.Pos.UI.Controls.Push pushCash;
        private Albeno.Pos.UI.Controls.Push pushList;
        private Albeno.Pos.UI.Controls.Button buttonDelete;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        /// <summary>
        /// Amount-entry control: Total is the amount being typed, and Diff is copied from the list
        /// so it shows what is still owed.
        /// </summary>
        private Albeno.Pos.UI.Controls.Paid paidPaids;
        /// <summary>
        /// Submethod list for the current mode; its selection decides the submethod used for manual
        /// entries and whether scan mode is on.
        /// </summary>
        private Albeno.Pos.UI.Controls.Subpaids subpaidsPaids;
        /// <summary>
        /// Payment list control. Header is the amount due; Total, Cards, Cheques, Cashs, Diff and
        /// Ok are read from it by every check in this form.
        /// </summary>
        private Albeno.Pos.UI.Controls.Paids paidsPaids;
        private PictureBox pictureLoading;
        private Container components;
        /// <summary>
        /// Created only by SetLayoutPaymentTaxTotal for the tax layouts and null otherwise, which
        /// is what OnPaint tests before drawing the base line.
        /// </summary>
        private PushCustomText pushTaxSum;         
        /// <summary>
        /// Decides the extra UI. The Tax types add the tax push and the base line, and the NoExit
        /// types block leaving while payments are listed. The main constructor replaces this
        /// default instance.
        /// </summary>
        private IGenerateUserInterface iGeneratePaymentsUserInterface = new GeneratePaymentsUserInterfaceNone();

        /// <summary>
        /// When false, buttonOk_Clicked validates the list but keeps the form open. The
        /// returned-goods setup holds it false while it adds its own payments.
        /// </summary>
        private bool CloseOnOk = true;

        /// <summary>
        /// Returned-goods settings, read from the host only when a positive returned amount
        /// arrives. IsBacksPayment and HasBacksPayments treat null as meaning there are no
        /// returned-goods payments.
        /// </summary>
        private IBacks2PayConfiguration configBacks2Pay;
        /// <summary>
        /// Message shown once on the next successful OK and then cleared. It is set only when the
        /// returned goods are worth more than the total.
        /// </summary>
        private string infoPoruka = string.Empty;
        /// <summary>
        /// Cleared for receipts with returned goods and replacement. This turns off the automatic
        /// finish once the list is covered, so the cashier has to confirm with OK.
        /// </summary>
        private bool AutoCloseAllowed = true;
        /// <summary>
        /// False only while EftPayment's dialog runs and its result is being added. This holds off
        /// the auto-finish in paidsPaids_CurrentChanged; EftPayment makes a similar check itself
        /// once the flag is true again.
        /// </summary>
        private bool AutoCloseOnEftPaymentAllowed = true;
        private SetBacksReturnedGoods backsReturnedGoods = new SetBacksReturnedGoods();

        /// <summary>
        /// Checks the payment collection on OK, on the exit button and on Escape;
        /// PaymentListValidator swaps in another implementation.
        /// </summary>
        private IPaymentListValidator validator = new PaymentTotalValidateDefault();
		/// <summary>
		/// Set by each SCO constructor. It makes paidsPaids_CurrentChanged return at once, so
		/// programmatic adds neither change button states nor trigger the auto-finish.
		/// </summary>
		private bool DALISCO = false;
		/// <summary>
		/// Message from the latest SCO helper call. Each loop iteration overwrites it, so after
		/// several SCO entries only the last entry's outcome is visible through ERROR_SCO.
		/// </summary>
		private string error = string.Empty;
        /// <summary>
        /// Builds only the controls. host, printer, deposit and the voucher list stay null, so the
        /// payment methods cannot run on an instance made this way.
        /// </summary>
        public Paids()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Interactive constructor. It sets the amount due and the optional tax layout, and it
        /// pre-fills payments for returned goods and for a tax exemption before the form is shown.
        /// </summary>
        public Paids(Host host, IPosTerminal posTerminal, Albeno.Pos.Devices.IFiscal printer, decimal total, Albeno.Pos.Devices.Deposit deposit, bool border, int header, bool registeredLoyalty,
            IGenerateUserInterface iGeneratePaymentsUserInterface, SetBacksReturnedGoods backsReturnedGoods, IPaymentImplemeter paymentImplemeter)
        {
            this.InitializeComponent();
            this.usedLoyaltyVouchers = new System.Collections.Generic.List<LoyaltyVoucher>();
            this.host = host;
            this.posTerminal = posTerminal;
            // Printers that round at payment get a whole-number total, rounded half away from
            // zero: 123.50 becomes 124 and 123.49 becomes 123. Both Header and the returned-goods
            // difference below use the rounded figure.
            if (printer.RoundTotalOnPayment)
            {
                total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
            }
            // Header is the amount due that Diff, the border cap and the cashback calculation
            // compare against.
            this.paidsPaids.Header = total;
            this.iGeneratePaymentsUserInterface = iGeneratePaymentsUserInterface;
            // Runs after Header and the UI mode are set, because it reads the mode and computes
            // the base from paidsPaids.Diff.
            SetLayoutPaymentTaxTotal();

            this.border = border;
            this.deposit = deposit;
            // A single value feeds both the entry control's digit width and the paidHeader field
            // used by PaidHeader.
            this.paidPaids.Header = this.paidHeader = header;
            // Seeds the entry control with the list's Diff. The same copy is repeated whenever the
            // list or the payment mode changes.
            this.paidPaids.Diff = this.paidsPaids.Diff;
            // Keypad presses go to the amount entry. subpaidsPaids_CurrentChanged detaches the
            // keypad (Owner null) while a scan-type submethod is selected.
            this.digitsPaids.Owner = this.paidPaids;
            // Without a touch screen the on-screen buttons and keypad are hidden, and the form is
            // driven by the key overrides further down.
            if (Base.Touch == false)
            {
                this.holderPaids.Visible = false;
            }
            this.printer = printer;
            this.exitEnabled = true;
            this.registeredLoyalty = registeredLoyalty;
            this.backsReturnedGoods = backsReturnedGoods;

            // ---------------------------------- backs2PAy  ------------------------------------------------
            if (backsReturnedGoods != null && backsReturnedGoods.ReturnedGoods != null)
            {
                // Value of the returned goods. The block runs only when it is positive.
                decimal Backs2payAmount = backsReturnedGoods.ReturnedGoods.Amount;
                if (Backs2payAmount > 0)
                {
                    // Positive when the returned goods are worth more than the new purchase:
                    // returned 150.00 against a total of 100.00 gives 50.00 owed back to the
                    // customer.
                    decimal backsPayAmountDiff = Backs2payAmount - total;
                    this.configBacks2Pay = host.Backs2PayConfiguration;
                    // Only the replacement configuration pre-fills payments. With other
                    // configuration types, configBacks2Pay is still stored and used by the delete
                    // and exit guards.
                    if (this.configBacks2Pay.Backs2PayConfigurationType == Backs2PayConfigurationType.BacksWithReplacement)
                    {
                        // Both flags go false before the Start calls, so an auto-finish or OK
                        // during these adds cannot close the form. CloseOnOk is restored
                        // afterwards, but AutoCloseAllowed stays false for the rest of the
                        // session.
                        this.AutoCloseAllowed = false;
                        this.CloseOnOk = false;

                        // The full returned amount is booked as a cash-type payment of the
                        // return-goods submethod. Before adding it, Start also sets up the mode
                        // buttons and selects cash.
                        Payment p = new Payment(Convert.ToInt32(this.configBacks2Pay.BacksPaymentReturnGoods.Id), Backs2payAmount, Albeno.Pos.Devices.PaymentType.Cash);
                        p.Name = this.configBacks2Pay.BacksPaymentReturnGoods.Name;
                        this.Start(p);

                        if (backsPayAmountDiff > 0) // potreban povrat sitnog
                        {
                            // With the 150.00 against 100.00 example, a second payment of -50.00
                            // on the default submethod is added, so the list sums to exactly
                            // 100.00.
                            p = new Payment(Convert.ToInt32(this.configBacks2Pay.BacksPaymentDefault.Id), (-1) * backsPayAmountDiff, Albeno.Pos.Devices.PaymentType.Cash);
                            p.Name = this.configBacks2Pay.BacksPaymentDefault.Name;
                            this.Start(p);
                            // The text carries the difference in local two-decimal format and is
                            // shown by buttonOk_Clicked on the next successful OK.
                            this.infoPoruka = "NE ZABORAVITE POVRAT GOTOVINE KUPCU" + Environment.NewLine + Environment.NewLine + backsPayAmountDiff.ToString("N2", Digits.LocalFull);

                        }
                        // Restored only on this branch; the other paths never change CloseOnOk.
                        this.CloseOnOk = true;
                    }
                }
            }
            // A supplied exemption payment is kept in paymentTaxValue, renamed and added straight
            // away, so the form opens with it already listed. paymentImplemeter itself is
            // dereferenced, so a null argument throws here.
            if(paymentImplemeter.ImplementPayment != null)
            {
                this.paymentTaxValue = paymentImplemeter.ImplementPayment;
                paymentImplemeter.ImplementPayment.Name = "IZNOS POREZA - OSLOBOĐEN";
                this.Start(paymentImplemeter.ImplementPayment);
            }
        }


        /// <summary>
        /// SCO constructor. It repeats the interactive setup without the tax layout, returned goods
        /// or Start, then books each PaymentTypeSCO entry at once. Amounts arrive in hundredths, so
        /// 1250 becomes 12.50.
        /// </summary>
        public Paids(Host host, IPosTerminal posTerminal, Albeno.Pos.Devices.IFiscal printer, decimal total, Albeno.Pos.Devices.Deposit deposit, bool border, int header, bool registeredLoyalty,
                     System.Collections.Generic.List<PaymentTypeSCO> paymentTypeSCO)
        {
            this.InitializeComponent();
			// Set before any payment is added, so paidsPaids_CurrentChanged ignores these adds.
			this.DALISCO = true;
            this.usedLoyaltyVouchers = new System.Collections.Generic.List<LoyaltyVoucher>();
            this.host = host;
            this.posTerminal = posTerminal;
            if (printer.RoundTotalOnPayment)
            {
                total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
            }
            this.paidsPaids.Header = total;
            this.border = border;
            this.deposit = deposit;
            this.paidPaids.Header = this.paidHeader = header;
            this.paidPaids.Diff = this.paidsPaids.Diff;
            this.digitsPaids.Owner = this.paidPaids;
            if (Base.Touch == false)
            {
                this.holderPaids.Visible = false;
            }
            this.printer = printer;
            this.exitEnabled = true;
            this.registeredLoyalty = registeredLoyalty;
            
            // errore receives CardSCO's out message, which is the same string CardSCO returns into
            // error.
            String errore = String.Empty;
            foreach (PaymentTypeSCO ptSCO in paymentTypeSCO)
            {
                // Cash entries use the sector's first cash submethod, card entries go through the
                // terminal in CardSCO, and entries with any other name are skipped.
                if (ptSCO.Name == PaymentsSCO.Cash)
                {
                    error = CashSCO(host.User.Point.Sector.Cashs.PaymentSubethods[0], (decimal)ptSCO.Amount / 100);
                }
                else if (ptSCO.Name == PaymentsSCO.Card)
                {
                    error = CardSCO((decimal)ptSCO.Amount / 100, out errore);
                    // Copying the list here lets the caller read Result without pressing OK. A
                    // list with only cash entries leaves result null until buttonOk_Clicked runs,
                    // which ShowSco triggers.
                    if (paidsPaids != null)
                    {
                        if (paidsPaids.List!= null)
						{
							PaymentCollection ss = paidsPaids.List;
							if (ss.Count > 0)
							{
                            	result = paidsPaids.List;
							}
						}
                    }

                }
            }
                
        }



        /// <summary>
        /// SCO constructor that can either record a card entry with CardSCOManual or run a terminal
        /// sale with CardSCO. Cash is handled as in the previous constructor.
        /// </summary>
        public Paids(Host host, IPosTerminal posTerminal, Albeno.Pos.Devices.IFiscal printer, decimal total, Albeno.Pos.Devices.Deposit deposit, bool border, int header, bool registeredLoyalty,
                     System.Collections.Generic.List<PaymentTypeSCO> paymentTypeSCO, bool isManual, short get)
        {
            this.InitializeComponent();
			this.DALISCO = true;
            this.usedLoyaltyVouchers = new System.Collections.Generic.List<LoyaltyVoucher>();
            this.host = host;
            this.posTerminal = posTerminal;
            if (printer.RoundTotalOnPayment)
            {
                total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
            }
            this.paidsPaids.Header = total;
            this.border = border;
            this.deposit = deposit;
            this.paidPaids.Header = this.paidHeader = header;
            this.paidPaids.Diff = this.paidsPaids.Diff;
            this.digitsPaids.Owner = this.paidPaids;
            if (Base.Touch == false)
            {
                this.holderPaids.Visible = false;
            }
            this.printer = printer;
            this.exitEnabled = true;
            this.registeredLoyalty = registeredLoyalty;
            
            String errore = String.Empty;
            foreach (PaymentTypeSCO ptSCO in paymentTypeSCO)
            {
                if (ptSCO.Name == PaymentsSCO.Cash)
                {
                    error = CashSCO(host.User.Point.Sector.Cashs.PaymentSubethods[0], (decimal)ptSCO.Amount / 100);
                }
                else if (ptSCO.Name == PaymentsSCO.Card)
                {
                    errore = String.Empty;
                    // isManual selects CardSCOManual, which adds the EftPayment result without a
                    // terminal sale. Only the terminal path copies the list into result.
                    if (isManual)
                    {
                        error = CardSCOManual((decimal)ptSCO.Amount / 100, out errore);
                    }
                    else
                    {
                        error = CardSCO((decimal)ptSCO.Amount / 100, out errore);
                        if (paidsPaids != null)
                        {
                            if (paidsPaids.List != null)
                            {
                                PaymentCollection ss = paidsPaids.List;
                                if (ss.Count > 0)
                                {
                                    result = paidsPaids.List;
                                }
                            }
                        }
                    }
                }
            }
        }
		
		        //Gutschein
        public Paids(Host host, IPosTerminal posTerminal, Albeno.Pos.Devices.IFiscal printer, decimal total, Albeno.Pos.Devices.Deposit deposit, bool border, int header, bool registeredLoyalty,
                     System.Collections.Generic.List<PaymentTypeSCO> paymentTypeSCO, int subPayment, string ean)
        {
            // Voucher SCO constructor. It uses the cheque submethod whose Id equals subPayment,
            // falling back to the first cheque submethod, and then books the first Cheque entry
            // through ChequeSCO with ean as the voucher code.
            this.InitializeComponent();
            this.DALISCO = true;
            this.usedLoyaltyVouchers = new System.Collections.Generic.List<LoyaltyVoucher>();
            this.host = host;
            this.posTerminal = posTerminal;
            if (printer.RoundTotalOnPayment)
            {
                total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
            }
            this.paidsPaids.Header = total;
            this.border = border;
            this.deposit = deposit;
            this.paidPaids.Header = this.paidHeader = header;
            this.paidPaids.Diff = this.paidsPaids.Diff;
            this.digitsPaids.Owner = this.paidPaids;
            if (Base.Touch == false)
            {
                this.holderPaids.Visible = false;
            }
            this.printer = printer;
            this.exitEnabled = true;
            this.registeredLoyalty = registeredLoyalty;
            PaymentSubmethod paymentSubmethod = null;
            foreach (PaymentSubmethod psm in host.User.Point.Sector.Cheques.PaymentSubethods)
            {
                if (psm.Id == subPayment)
                {
                    paymentSubmethod = psm;
                    break;
                }
            }
            if (paymentSubmethod == null)
            {
                paymentSubmethod = host.User.Point.Sector.Cheques.PaymentSubethods[0];
            }
            // The break stops after the first Cheque entry, so a second cheque entry in the list
            // is not booked.
            foreach (PaymentTypeSCO ptSCO in paymentTypeSCO)
            {
                if (ptSCO.Name == PaymentsSCO.Cheque)
                {
                    error = ChequeSCO(paymentSubmethod, (decimal)ptSCO.Amount / 100, ean);
                    break;
                }
            }
        }
		
		/// <summary>
		/// Finalizing SCO constructor for payments already taken elsewhere. Card and cheque entries
		/// are only recorded (CardSCOAfter, ChequeSCO) without a terminal call, and a small gap
		/// between the total and the entries is added to cash.
		/// </summary>
		public Paids(Host host, IPosTerminal posTerminal, Albeno.Pos.Devices.IFiscal printer, decimal total, Albeno.Pos.Devices.Deposit deposit, bool border, int header, bool registeredLoyalty,
                     System.Collections.Generic.List<PaymentTypeSCO> paymentTypeSCO,bool isManual)
        {
            this.InitializeComponent();
			this.DALISCO = true;
            this.usedLoyaltyVouchers = new System.Collections.Generic.List<LoyaltyVoucher>();
            this.host = host;
            this.posTerminal = posTerminal;
            if (printer.RoundTotalOnPayment)
            {
                total = decimal.Round(total, 0, MidpointRounding.AwayFromZero);
            }
            this.paidsPaids.Header = total;
            this.border = border;
            this.deposit = deposit;
            this.paidPaids.Header = this.paidHeader = header;
            this.paidPaids.Diff = this.paidsPaids.Diff;
            this.digitsPaids.Owner = this.paidPaids;
            if (Base.Touch == false)
            {
                this.holderPaids.Visible = false;
            }
            this.printer = printer;
            this.exitEnabled = true;
            this.registeredLoyalty = registeredLoyalty;
            PaymentSubmethod paymentSubmethod = null;
            PaymentSubmethod paymentSubmethodCheck = null;
            // Card entries use submethod 303 when isManual is set and 251 otherwise, with the
            // first card submethod as fallback. Cheque entries use submethod 301, or the first
            // cheque submethod when 301 is not listed.
            foreach (PaymentSubmethod psm in host.User.Point.Sector.Cards.PaymentSubethods)
            {
                if (psm.Id == (isManual ? 303 : 251))
                {
                    paymentSubmethod = psm;
                    break;
                }
            }
            if (paymentSubmethod == null)
            {
                paymentSubmethod = host.User.Point.Sector.Cards.PaymentSubethods[0];
            }

            foreach (PaymentSubmethod psm in host.User.Point.Sector.Cheques.PaymentSubethods)
            {
                if (psm.Id == 301)
                {
                    paymentSubmethodCheck = psm;
                    break;
                }
            }
            if (paymentSubmethodCheck == null)
            {
                paymentSubmethodCheck = host.User.Point.Sector.Cheques.PaymentSubethods[0];
            }


            {
                // Sum of all entry amounts, still in hundredths.
                int ostatakZaNaplatu = paymentTypeSCO.Select(t => t.Amount).Sum();
                decimal addDifference = 0;
                try
                {
                    // Gap between the rounded total and the entries: a total of 100.30 with
                    // entries summing to 10000 gives 0.30, which is added to cash. A gap below
                    // zero or above 0.50 is set to zero, so only a shortfall of up to half a unit
                    // is absorbed.
                    addDifference = total - ((decimal)ostatakZaNaplatu / 100);
                    if (addDifference < 0 || addDifference > 0.5m)
                    {
                        addDifference = 0;
                    }
                }
                catch
                {
                    addDifference = 0;
                }

                OnLogger.OnDebugLog($"#DEBUG# Calling Paids for finalizing payments... addDifference :{addDifference} ==> paymentTypeSCO count = {(paymentTypeSCO == null ? 0 : paymentTypeSCO.Count)}");
                foreach (PaymentTypeSCO ptSCO in paymentTypeSCO)
                {
                    OnLogger.OnDebugLog($"#DEBUG# PaymentTypeSCO ptSCO.Name:{ptSCO.Name} ==> ptSCO.Amount:{ptSCO.Amount}");
                    if (ptSCO.Name == PaymentsSCO.Cash)
                    {
                        // The gap is added to each cash entry, so two cash entries would each
                        // receive it.
                        error = CashSCO(host.User.Point.Sector.Cashs.PaymentSubethods[0], ((decimal)ptSCO.Amount / 100) + addDifference);
                    }
                    else if (ptSCO.Name == PaymentsSCO.Card)
                    {
                        // Card entries record an already completed payment, checked only against
                        // the method's limits and the cashback rule.
                        error = this.CardSCOAfter(paymentSubmethod, (decimal)ptSCO.Amount / 100);
                    }
                    else if (ptSCO.Name == PaymentsSCO.Cheque)
                    {
                        // Cheque entries pass ptSCO.Voucher as the scanned code. ChequeSCO adds
                        // nothing for submethods other than 301, 201 and the two online voucher
                        // ids.
                        error = this.ChequeSCO(paymentSubmethodCheck, (decimal)ptSCO.Amount / 100, ptSCO.Voucher);
                    }
                    OnLogger.OnDebugLog($"#DEBUG# PaymentTypeSCO ERROR? ==> {error}");
                }       
            }
        }


        /// <summary>
        /// Error text from the SCO constructors. It is settable, so the caller can clear or replace
        /// it.
        /// </summary>
        public string ERROR_SCO { get { return error; } set { error = value; } }      

        /// <summary>
        /// Shows the form without waiting and immediately runs the OK handler. That handler stores
        /// the list in result, validates it and closes the form when CloseOnOk is set; a validation
        /// failure leaves the form open with an alert.
        /// </summary>
        public void ShowSco(IWin32Window owner)
        {
            base.Show(owner);
            buttonOk_Clicked(this, null);
        }

        /// <summary>
        /// Tax layouts only. It shortens the list by 50 pixels to leave a strip underneath,
        /// computes the base amount that OnPaint draws there, and creates the push that inserts the
        /// tax amount. ObjectResult is taken as the tax; if it is not a boxed decimal, the cast
        /// fails and the tax stays 0.
        /// </summary>
        private void SetLayoutPaymentTaxTotal()
        {
            if (iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.Tax || iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.TaxAndNoExitOnPaymentsCollectionFilled)
            {
                this.paidsPaids.Height = this.paidsPaids.Height - 50;

                decimal PaymentAmountTax = 0;
                try
                {
                    PaymentAmountTax = (decimal)iGeneratePaymentsUserInterface.ObjectResult;
                }
                catch
                { }
                // Base is what remains after the tax: a Diff of 120.00 with tax 20.00 gives
                // 100.00.
                totalBase = this.paidsPaids.Diff - PaymentAmountTax;
                // Guarded so the push is created only once even if the method runs again.
                if (this.pushTaxSum == null)
                {
                    this.pushTaxSum = new PushCustomText(string.Format("PDV: {0}", PaymentAmountTax.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                    this.pushTaxSum.Enabled = true;
                    this.pushTaxSum.Name = "pushTaxSum";
                    this.pushTaxSum.FontTextCustom = Fonts.Bold18;
                    // OnPaint sizes and places the push on each paint, so the sizes set here hold
                    // only until the first paint.
                    this.pushTaxSum.Size = new Size(this.paidsPaids.Width, 49);
                    this.pushTaxSum.Ptr = 0;
                    this.pushTaxSum.Size = new Size(80, 60);
                    this.pushTaxSum.TabIndex = 13;
                    // Clicking the push runs pushReceipt_PushChanged, which inserts the tax into
                    // the payment list.
                    pushTaxSum.Click += new EventHandler(this.pushReceipt_PushChanged);
                    pushTaxSum.BringToFront();
                    this.Controls.Add(this.pushTaxSum);
                }
            }
        }
        /// <summary>
        /// Base amount (list Diff minus tax) drawn by OnPaint. It is set only in
        /// SetLayoutPaymentTaxTotal, so payments added later do not change it.
        /// </summary>
        decimal totalBase = 0;
        /// <summary>
        /// In tax layouts, paints a white box and the base amount into the 50-pixel strip under the
        /// list, and places the tax push in the right half of that strip. The position mixes screen
        /// bounds with the list's size, so it lines up only when the form covers the screen.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.Tax || iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.TaxAndNoExitOnPaymentsCollectionFilled)
            {
                if (pushTaxSum != null)
                {
                    Point p;
                    {
                        Rectangle b = Screen.FromControl(this).Bounds;
                        p = new Point(b.X, this.paidsPaids.Height);
                    }
                    
                    // Drawing failures are swallowed so the rest of the form still paints.
                    try
                    {
                        e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(p.X + 1, this.paidsPaids.Height + 2, (float)(this.paidsPaids.Width / 2 - 2), 46));
                    }
                    catch
                    { }
                    try
                    {
                        
                        e.Graphics.DrawString(string.Format("OSNOVICA: {0}", totalBase.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)), Fonts.Bold18, Albeno.Pos.UI.Graphics.Brushes.Black,
                            new RectangleF(p.X, this.paidsPaids.Height + 7, 350, 35), Albeno.Pos.UI.Graphics.Formats.CenterEllipsisWrap);
                    }
                    catch
                    { }
                    // Placed 50 pixels above the screen bottom, right of the list's midpoint,
                    // filling the other half of the strip.
                    this.pushTaxSum.Location = new Point(this.paidsPaids.Width / 2 + 1, Screen.FromControl(this).Bounds.Height - 50);
                    this.pushTaxSum.Size = new Size(this.paidsPaids.Width / 2 - 1, 49);
                }
            }
            // base.OnPaint runs last, so handlers of the Paint event draw over this strip.
            base.OnPaint(e);
        }

        /// <summary>
        /// Adds the tax amount (ObjectResult rounded to two decimals) to the list. If an exemption
        /// payment exists, AddPaymentTaxValue decides and the exemption payment is re-added through
        /// Start. Otherwise a cash payment on the selected submethod is built after confirmation,
        /// with the same checks as a manual cash entry.
        /// </summary>
        private void pushReceipt_PushChanged(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            // There is nothing to add when the tax is zero.
            if (Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult) == 0)
            {
                return;
            }

            // paidsPaids_CurrentChanged disables cash mode while a listed payment is selected and
            // once the list is covered, so insertion is blocked in those states too.
            if (!this.pushCash.Enabled)
            {
                return;
            }


            // ubacivanje PDV 

            if (this.paymentTaxValue != null)
            {
                IAddPaymentTaxValue addTax = new AddPaymentTaxValue((decimal)Math.Round(Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult), 2), this.paidsPaids.List, this.pushTaxSum, this.paymentTaxValue);
                if (addTax.Add(this))
                {
                    paymentTaxValue.Name = "IZNOS POREZA - OSLOBOĐEN";

                    this.Start(paymentTaxValue);
                }

            }
            else
            {
                // Everything below runs inside a catch-all, so any exception ends the insertion
                // without a message.
                bool paymentOfTaxExists = false;
                try
                {
                    // The push is shown unpressed while the insertion runs. It is pressed again
                    // only when the tax is found already listed or has just been added; the other
                    // exits leave it unpressed.
                    pushTaxSum.PushStatus = false;
                    // A payment with Id 1 whose total equals the rounded tax is taken as the tax
                    // already inserted: with tax 20.00 and an Id-1 payment of 20.00 listed, a
                    // second insertion is stopped.
                    foreach (Payment buf in this.paidsPaids.List)
                    {
                        if (
                            buf.Id == 1 &&
                            buf.Total == Math.Round((decimal)Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult), 2)
                            )
                        {
                            paymentOfTaxExists = true;
                            break;
                        }
                    }

                    if (paymentOfTaxExists)
                    {
                        Message.Show(this, Strings.List[2], "", string.Format("IZNOS PDV {0}\nVEĆ SE NALAZI U INSTRUMENTIMA PLAĆANJA  (GOTOVINA).",
                            Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                        pushTaxSum.PushStatus = true;
                        return;
                    }

                    // The submethod comes from the current selection in subpaidsPaids, not from a
                    // fixed cash submethod.
                    PaymentSubmethod paymentSubmethod = this.subpaidsPaids.PaymentSubmethod;
                    if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517]);
                        return;
                    }

                    // Permit asks for confirmation with custom button texts; only an Ok result
                    // continues.
                    Permit permit = new Permit(string.Format("Da li želite da ubacite iznos PDV : {0}\nu instrumente plaćanja (GOTOVINA)?",
                        Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)), "", true);
                    permit.CustomButtonText(7, 6);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.ShowDialog(this);
                    if (permit.Result == ThreeStateResultType.Ok)
                    {
                        this.digitsPaids.OnReset();
                        // The tax amount must fit the digit width, like any typed amount.
                        if (!PaidHeader(decimal.Round(Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult), 2), this.paidHeader))
                        {
                            Message.Show(this, Strings.List[0], Strings.List[331], null);
                            return;
                        }
                        // With border on, the tax plus the listed total may not exceed the amount
                        // due: due 100.00, listed 90.00 and tax 20.00 is refused.
                        if (this.border && (decimal.Round(Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult), 2) + this.paidsPaids.Total) > this.paidsPaids.Header)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[330]);
                        }
                        else if (paymentSubmethod != null)
                        {
                            decimal taxAmount = decimal.Round(Converter.Convert2Decimal(this.iGeneratePaymentsUserInterface.ObjectResult), 2);
                            // This is the same cash cap CashSCO uses; a tax above
                            // Sector.Cashs.Stop is refused with message 94.
                            if (taxAmount <= this.host.User.Point.Sector.Cashs.Stop)
                            {
                                Payment payment = new Payment(paymentSubmethod.Id, taxAmount, PaymentType.Cash);
                                payment.Name = paymentSubmethod.Name;
                                // Submethods with tags need the Tags dialog. Cancelling it (Result
                                // null) resets the keypad and adds nothing.
                                if (paymentSubmethod.Tags.Count > 0)
                                {
                                    Tags tags = new Tags(paymentSubmethod.Name, new Payment.TagCollection(paymentSubmethod.Tags));
                                    this.buffer = tags;
                                    tags.ShowDialog(this);
                                    this.buffer = null;
                                    if ((payment.Tags = tags.Result) == null)
                                    {
                                        this.digitsPaids.OnReset();
                                        return;
                                    }
                                }
                                this.paidsPaids.Add(payment);
                                pushTaxSum.PushStatus = true;
                            }
                            else
                            {
                                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
                            }
                        }
                    }
                }
                catch
                { }
            }
            
        }



        /// <summary>
        /// Returns 0 when the cashback implied by the given card and cheque totals is allowed,
        /// otherwise the message index to show. Cashback is cards + cheques - Header: due 100.00
        /// with 80.00 already on card and 30.00 more makes 10.00.
        /// </summary>
        private int Back(decimal cards, decimal cheques, decimal currentAmount, PaymentMethod paymentMethod, int ptrMessage)
        {
            ErrorsValidation err = this.CheckCashback(cards + cheques - this.paidsPaids.Header, currentAmount, paymentMethod, ptrMessage);
            if (!err.IsValid)
            {
                return err.Ptr;
            }
            return 0;
        }

        /// <summary>
        /// Zero or negative cashback is accepted. Otherwise the deposit must cover the cashback,
        /// the printer must allow cashback for the method's Fiscal type (or ptrMessage is
        /// returned), and each method in play may absorb up to its Back allowance; any remainder
        /// fails with 95.
        /// </summary>
        private ErrorsValidation CheckCashback(decimal totalCashback, decimal currentAmount, PaymentMethod paymentMethod, int ptrMessage)
        {
            if (totalCashback <= 0m)
            {
                // Cards and cheques do not exceed the amount due, so there is nothing to pay back.
                return new ErrorsValidation(95, true);
            }
            if (totalCashback > this.deposit.Status)
            {
                return new ErrorsValidation(95, false);
            }
            if (!this.printer.IsCashbackEnabled(paymentMethod.Fiscal))
            {
                return new ErrorsValidation(ptrMessage, false);
            }
            // Example: cashback 10.00, the new card method with Back 5.00 and 110.00 paid on it,
            // and a cash method with Back 0. The card absorbs 5.00 and cash absorbs nothing,
            // leaving 5.00, so the result is invalid.
            PaymentMethodDictionary limitPaids = this.GetLimitPaids(paymentMethod);
            foreach (DictionaryEntry element in limitPaids)
            {
                PaymentMethod plimit = (PaymentMethod)element.Value;
                decimal paidAmount = this.GetPaidAmount((int)element.Key);
                // The amount being added is not listed yet, so it is counted for its own method
                // here.
                if ((int)element.Key == paymentMethod.Id)
                {
                    paidAmount += currentAmount;
                }
                // A method absorbs whichever is smaller: what was paid with it, or its Back limit.
                if (paidAmount < plimit.Back)
                {
                    totalCashback -= paidAmount;
                }
                else
                {
                    totalCashback -= plimit.Back;
                }
            }
            if (totalCashback > 0m)
            {
                return new ErrorsValidation(95, false);
            }
            return new ErrorsValidation(95, true);
        }

        /// <summary>
        /// Sum of the listed payments with this Id, or 0 when there is none.
        /// </summary>
        private decimal GetPaidAmount(int id)
        {
            decimal paidAmount = 0m;
            foreach (Payment payment in this.paidsPaids.List)
            {
                if (payment.Id == id)
                {
                    paidAmount += payment.Total;
                }
            }
            return paidAmount;
        }

        /// <summary>
        /// Maps each distinct payment Id in the list, plus the new method, to its PaymentMethod
        /// from the sector, so CheckCashback visits every method in play once. A null from the
        /// indexer is read as "key not stored yet".
        /// </summary>
        private PaymentMethodDictionary GetLimitPaids(PaymentMethod paymentMethod)
        {
            PaymentMethodDictionary limitPaids = new PaymentMethodDictionary();
            PaymentCollection collection = this.paidsPaids.List;
            foreach (Payment payment in collection)
            {
                // Repeated Ids find the key already stored and are skipped.
                if (limitPaids[payment.Id] == null)
                {
                    limitPaids[payment.Id] = this.host.User.Point.Sector.PaymentMethods[payment.Id];
                }
            }
            if (limitPaids[paymentMethod.Id] == null)
            {
                limitPaids[paymentMethod.Id] = this.host.User.Point.Sector.PaymentMethods[paymentMethod.Id];
            }
            return limitPaids;
        }

        /// <summary>
        /// Adds a manually entered card amount (paidPaids.Total) on the given submethod without the
        /// terminal. The amount must lie within the method's Start..Stop range, both ends included,
        /// and pass Back with the amount counted as card.
        /// </summary>
        private void Card(PaymentSubmethod paymentSubmethod)
        {
            decimal paidsTotal = this.paidPaids.Total;
            PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[paymentSubmethod.Id];
            if (paidsTotal >= limit.Start && paidsTotal <= limit.Stop)
            {
                int ptr = this.Back(this.paidsPaids.Cards + paidsTotal, this.paidsPaids.Cheques, paidsTotal, limit, 95);
                if (ptr == 0)
                {
                    Payment payment = new Payment(paymentSubmethod.Id, this.paidPaids.Total, Albeno.Pos.Devices.PaymentType.Card);
                    payment.Name = paymentSubmethod.Name;
                    // Tags come from the submethod, or from the sector's card tags when the
                    // submethod has none. Cancelling the Tags dialog resets the keypad and adds
                    // nothing.
                    if (paymentSubmethod.Tags.Count > 0 || this.host.User.Point.Sector.Cards.Tags.Count > 0)
                    {
                        Tags tags = new Tags(paymentSubmethod.Name, new Payment.TagCollection((paymentSubmethod.Tags.Count == 0) ? this.host.User.Point.Sector.Cards.Tags : paymentSubmethod.Tags));
                        this.buffer = tags;
                        tags.ShowDialog(this);
                        this.buffer = null;
                        if ((payment.Tags = tags.Result) == null)
                        {
                            this.digitsPaids.OnReset();
                            return;
                        }
                    }
                    this.paidsPaids.Add(payment);
                }
                else
                {
                    // ptr is the message index returned by Back.
                    Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[ptr]);
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
            }
        }

        /// <summary>
        /// Card SCO sale. With a terminal and an EFT payment configured, it runs EftPayment.SaleSCO
        /// for total against the outstanding amount (Header minus the listed total); an empty
        /// return means success, and the terminal result is added. Without a terminal it switches
        /// the form to card mode and returns its own message without adding a payment.
        /// </summary>
        public string CardSCO(decimal total, out string message)
        {
            message = String.Empty;
            if (this.posTerminal != null && this.host.User.Point.Sector.EftPayment != null)
            {
                // pushCard_PushChanged acts only when the button is pressed, so unpressing it here
                // does not open the interactive EFT dialog.
                pushCard.Pushed = false;
                EftPayment eftPayment = new EftPayment(this.host, this.posTerminal, this.paidsPaids.Header - this.paidsPaids.Total, this, this.paidHeader, this.registeredLoyalty, this.printer);

                message = eftPayment.SaleSCO(total);

                if (message.Length == 0)
                {
                    // Called before the Add, so only the earlier EFT payments get the bit-1 flag
                    // and the new one can still be deleted.
                    DisableEftPayments();
                    this.paidsPaids.Add(eftPayment.Result);
                    // Exit stays blocked while a charged card payment is listed.
                    this.SetExitEnabled(false);
                }

                this.digitsPaids.OnReset();
            }
            else
            {
                message = "no EFT terminal";
                this.Ptr = 1;
                this.pushCheque.Pushed = (this.pushCash.Pushed = false);
                this.subpaidsPaids.List = this.host.User.Point.Sector.Cards.PaymentSubethods;
                this.paidPaids.Diff = this.paidsPaids.Diff;
                this.digitsPaids.OnReset();
            }
            return message;
        }

        /// <summary>
        /// Builds an EftPayment for the outstanding amount and adds its Result without running a
        /// sale on the terminal. Like CardSCO on success, it first flags the earlier EFT payments
        /// and then blocks exit.
        /// </summary>
        public string CardSCOManual(decimal total, out string message)
        {
            message = String.Empty;
            pushCard.Pushed = false;
            EftPayment eftPayment = new EftPayment(this.host, this.posTerminal, this.paidsPaids.Header - this.paidsPaids.Total, this, this.paidHeader, this.registeredLoyalty, this.printer);
            if (message.Length == 0)
            {
                DisableEftPayments();
                this.paidsPaids.Add(eftPayment.Result);
                this.SetExitEnabled(false);
            }

            this.digitsPaids.OnReset();
            return message;
        }

        /// <summary>
        /// Records a card payment completed elsewhere: the amount must be in Start..Stop and pass
        /// the Back cashback rule with total counted as card. Returns an empty string on success or
        /// the refusal text; nothing is added on refusal.
        /// </summary>
        public string CardSCOAfter(PaymentSubmethod paymentSubmethod, decimal total)
        {
            string message = String.Empty;
            PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[paymentSubmethod.Id];
            if (total >= limit.Start && total <= limit.Stop)
            {
                OnLogger.OnDebugLog(string.Format("#DEBUG# CardSCOAfter... Backs parameters on valid paidsPaids.Cards:{0},total:{1},paidsPaids.Cheques:{2},limit.Start:{3},limit.Stop:{4}", new object[]
                {
                    this.paidsPaids.Cards,
                    total,
                    this.paidsPaids.Cheques,
                    limit.Start,
                    limit.Stop
                }));

                // isranoBack is 0 when the payment is allowed, otherwise Back's message index.
                int isranoBack = this.Back(this.paidsPaids.Cards + total, this.paidsPaids.Cheques, total, limit, 95);
                if (isranoBack == 0)
                {
                    Payment payment = new Payment(paymentSubmethod.Id, total, PaymentType.Card);
                    payment.Name = paymentSubmethod.Name;

                    OnLogger.OnDebugLog($"#DEBUG# CardSCOAfter... adding payment:{((payment == null) ? "NULL" : payment.Name)}");
                    this.paidsPaids.Add(payment);

                }
                else
                {
                    message = "Iznos kusura bezgotovinskih placanja veci od trenutno dozvoljenog";
                }
            }
            else
            {
                message = Strings.List[94];
            }
            return message;
        }

        /// <summary>
        /// Adds a manually entered cash amount. Without LimitCashControl the only check is the
        /// sector cash cap Cashs.Stop. With it, the method's Start..Stop range is tested against
        /// two figures, either of which may pass, and PaymentMethodBackLimitControl can still
        /// refuse with its own message.
        /// </summary>
        private void Cash(PaymentSubmethod paymentSubmethod)
        {
            decimal paidsTotal = this.paidPaids.Total;
            bool result = paidsTotal <= this.host.User.Point.Sector.Cashs.Stop;
            string message = Strings.List[94];
            string header = Strings.List[72];
            if (this.host.User.Point.LimitCashControl)
            {
                // Everything except Id-1 payments counts as non-cash here; paidsUncashTotal is
                // what would remain for cash after them.
                decimal paidAmount = 0m;
                foreach (Payment payment in this.paidsPaids.List)
                {
                    if (payment.Id != 1)
                    {
                        paidAmount += payment.Total;
                    }
                }
                // Example: due 100.00 with card 30.00 listed, typing 50.00 cash with no cash
                // listed yet gives paidsTotal 50.00 and paidsUncashTotal 70.00. With a range of
                // 60.00..200.00, the 50.00 fails but the 70.00 passes, so the payment is accepted.
                decimal paidsUncashTotal = this.paidsPaids.Header - paidAmount;
                try
                {
                    if (this.paidsPaids.Cashs > 0m)
                    {
                        // Existing cash payments are added, so the range applies to the cash total
                        // after this payment.
                        paidsTotal += this.paidsPaids.Cashs;
                    }
                }
                catch
                {
                }
                PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[paymentSubmethod.Id];
                decimal limitStart = limit.Start;
                decimal limitStop = limit.Stop;
                if (limitStop == 0m)
                {
                    // A Stop of zero is read as no upper limit.
                    limitStop = decimal.MaxValue;
                }
                result = (paidsTotal >= limitStart && paidsTotal <= limitStop);
                if (!result && paidsUncashTotal >= limitStart && paidsUncashTotal <= limitStop)
                {
                    result = true;
                }
                // The refusal text carries the accepted range in local two-decimal format.
                message = Strings.List[94] + Environment.NewLine + "[" + limitStart.ToString("N2", Digits.LocalFull) + " - " + limitStop.ToString("N2", Digits.LocalFull) + "]";
                IPaymentMethodBackLimitControl service = new PaymentMethodBackLimitControl(limit);
                if (service.Failed(paidsTotal, paidsUncashTotal))
                {
                    message = service.Msg;
                    header += service.MsgHeader;
                    result = false;
                }
            }
            if (result)
            {
                Payment payment = new Payment(paymentSubmethod.Id, this.paidPaids.Total, PaymentType.Cash);
                payment.Name = paymentSubmethod.Name;
                if (paymentSubmethod.Tags.Count > 0)
                {
                    Tags tags = new Tags(paymentSubmethod.Name, new Payment.TagCollection(paymentSubmethod.Tags));
                    this.buffer = tags;
                    tags.ShowDialog(this);
                    this.buffer = null;
                    if ((payment.Tags = tags.Result) == null)
                    {
                        this.digitsPaids.OnReset();
                        return;
                    }
                }
                this.paidsPaids.Add(payment);
            }
            else
            {
                Message.Show(this, Strings.List[2], header, message);
            }
        }

        /// <summary>
        /// Adds a cash payment for an SCO amount; the only check is Sector.Cashs.Stop. It returns
        /// an empty string both when the payment was added and when the Tags dialog was cancelled,
        /// and a refusal text when the amount is above the cap.
        /// </summary>
        public string CashSCO(PaymentSubmethod paymentSubmethod, decimal total)
        {
            String message = String.Empty;
            if (total <= this.host.User.Point.Sector.Cashs.Stop)
            {
                Payment payment = new Payment(paymentSubmethod.Id, total, PaymentType.Cash);
                payment.Name = paymentSubmethod.Name;
                if (paymentSubmethod.Tags.Count > 0)
                {
                    Tags tags = new Tags(paymentSubmethod.Name, new Payment.TagCollection(paymentSubmethod.Tags));
                    this.buffer = tags;
                    tags.ShowDialog(this);
                    this.buffer = null;
                    if ((payment.Tags = tags.Result) == null)
                    {
                        OnLogger.OnDebugLog($"#DEBUG# CashSCO... digitsPaids.OnReset() !!!");
                        this.digitsPaids.OnReset();
                        return string.Empty;
                    }
                }
                OnLogger.OnDebugLog($"#DEBUG# CashSCO... paidsPaids.Add() : {((payment == null) ? "NULL" : payment.Name)}");
                this.paidsPaids.Add(payment);

            }
            else
            {
                message = "Iznos placanja nije u dozvoljenim granicama";
            }
            return message;
        }

        /// <summary>
        /// Manual cheque entry with the same checks as Card, except that the amount counts as
        /// cheque in Back and the sector's cheque tags are the fallback.
        /// </summary>
        private void Cheque(PaymentSubmethod paymentSubmethod)
        {
            decimal paidsTotal = this.paidPaids.Total;
            PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[paymentSubmethod.Id];
            if (paidsTotal >= limit.Start && paidsTotal <= limit.Stop)
            {
                int ptr = this.Back(this.paidsPaids.Cards, this.paidsPaids.Cheques + paidsTotal, paidsTotal, limit, 95);
                if (ptr == 0)
                {
                    Payment payment = new Payment(paymentSubmethod.Id, this.paidPaids.Total, PaymentType.Cheque);
                    payment.Name = paymentSubmethod.Name;
                    if (paymentSubmethod.Tags.Count > 0 || this.host.User.Point.Sector.Cheques.Tags.Count > 0)
                    {
                        Tags tags = new Tags(paymentSubmethod.Name, new Payment.TagCollection((paymentSubmethod.Tags.Count == 0) ? this.host.User.Point.Sector.Cheques.Tags : paymentSubmethod.Tags));
                        this.buffer = tags;
                        tags.ShowDialog(this);
                        this.buffer = null;
                        if ((payment.Tags = tags.Result) == null)
                        {
                            this.digitsPaids.OnReset();
                            return;
                        }
                    }
                    this.paidsPaids.Add(payment);
                }
                else
                {
                    Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[ptr]);
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
            }
        }

        /// <summary>
        /// Books a voucher code for SCO, but only for submethods 301 and 201 and the point's two
        /// online voucher ids; any other submethod returns an empty string and adds nothing. The
        /// payment amount is the voucher's own Amount, taken from the parsed code.
        /// </summary>
        private String ChequeSCO(PaymentSubmethod paymentSubmethod, decimal total, string valueVaucher)
        {
            String message = String.Empty;
            if (paymentSubmethod.Id == 301 || paymentSubmethod.Id == 201 || paymentSubmethod.Id == this.host.User.Point.ExternalOnLineVoucherPosTransactionId ||
                paymentSubmethod.Id == this.host.User.Point.GiftVaucerOnLinePosTransakcija)
            {
                // Returns the refusal text before any parsing.
                if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                {
                    return "Placanje dozvoljeno samo uz Loyalty karticu";
                }
                // Voucher type priority: Super for 301, then GarraNor sectors override to online,
                // and the external online ids override everything.
                LoyaltyVoucherType voucherType = LoyaltyVoucherType.Default;
                if (paymentSubmethod.Id == 301)
                {
                    voucherType = LoyaltyVoucherType.Super;
                }
                if (this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                {
                    voucherType = LoyaltyVoucherType.OnLineVoucher;
                }
                if (paymentSubmethod.Id == this.host.User.Point.ExternalOnLineVoucherPosTransactionId || paymentSubmethod.Id == this.host.User.Point.GiftVaucerOnLinePosTransakcija)
                {
                    voucherType =LoyaltyVoucherType.ExternalOnLine;
                }
                // The parser is chosen from the code and the voucher type; Validate rejects a
                // malformed code before Parse runs.
                ILoyaltyVoucherParser parser = LoyaltyVoucherParserFactory.Create(valueVaucher, voucherType);
                if (!parser.Validate(valueVaucher))
                {
                    return "Neispravan kod loyalty kupona";
                }
                try
                {
                    LoyaltyVoucher voucher = parser.Parse(valueVaucher);
                    // Validates against the amount due. Error pointers 696, 697 and 698 get their
                    // own texts, and any other error gets a general one.
                    Errors err = (Errors)LoyaltyVoucherValidator.Validate(voucher, this.paidsPaids.Header);
                    if (err != null)
                    {
                        if (err.Ptr == 696)
                        {
                            return "Vrednost racuna mora biti ista ili veca od vrednosti bona";
                        }
                        else if (err.Ptr == 697)
                        {
                            return "Bon je vec iskoriscen";
                        }
                        else if (err.Ptr == 698)
                        {
                            return "Period primene bona je istekao";
                        }
                        return "Loyalty kupon nije moguce primeniti";
                    }
                    err = (Errors)this.CheckVoucherAdded(voucher);
                    // Refused when the voucher is already in usedLoyaltyVouchers or, with
                    // CheckLoyaltyVoucher enabled, when the host reports it.
                    if (err != null || (this.host.User.Point.CheckLoyaltyVoucher && this.host.CheckLoyaltyVoucher(voucher)))
                    {
                        return "Neispravan nagradni kupon - barkod vec postoji!";
                    }
                    decimal cards = this.paidsPaids.Cards;
                    decimal cheques = this.paidsPaids.Cheques;
                    Payment payment = null;
                    payment = new Payment(paymentSubmethod.Id, voucher.Amount, PaymentType.Cheque);
                    // The voucher counts as cheque in the cashback check.
                    cheques += voucher.Amount;



                    payment.Name = paymentSubmethod.Name + " (" + voucher.SerialNumber + ")";
                    PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[payment.Id];
                    if ((voucher.Amount >= limit.Start) && (voucher.Amount <= limit.Stop))
                    {
                        // With ptrMessage 696, a printer without cashback for this method reports
                        // the "bill smaller than voucher" text, while result 95 gives the cashback
                        // text.
                        int ptr = this.Back(cards, cheques, voucher.Amount, limit, 696);
                        if (ptr > 0)
                        {
                            return (ptr == 95) ? "Iznos kusura bezgotovinskih placanja veci od trenutno dozvoljenog" : "Vrednost racuna mora biti ista ili veca od vrednosti bona";
                        }
                        // The raw code goes into the payment's first tag, as on the scanning
                        // paths. The voucher is linked and recorded before the Add so a delete can
                        // release it. Unlike LoyaltyVoucher, this path makes no ChangeStatusOnLine
                        // call.
                        Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                        tag.Buffer = valueVaucher;

                        payment.Tags = new Payment.TagCollection(null);
                        payment.Tags.Add(tag);
                        payment.LoyaltyVoucher = voucher;
                        this.usedLoyaltyVouchers.Add(voucher);
                        this.paidsPaids.Add(payment);
                    }
                    else
                    {
                        return "Iznos placanja nije u dozvoljenim granicama";
                    }
                }
                catch (LoyaltyVoucherParserException)
                {
                    // Parse failures produce the same text as a failed Validate.
                    return "Neispravan kod loyalty kupona";
                }
            }
            return message;
        }


        /// <summary>
        /// Records a cheque payment on the given submethod after the range and Back checks,
        /// returning the refusal text or an empty string.
        /// </summary>
        public String ChequeSCOAfter(PaymentSubmethod paymentSubmethod, decimal total)
        {
            String message = String.Empty;
            PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[paymentSubmethod.Id];
            if (total >= limit.Start && total <= limit.Stop)
            {

                int ptr = this.Back(this.paidsPaids.Cards + total, this.paidsPaids.Cheques, total, limit, 95);
                if (ptr == 0)
                {
                    Payment payment = new Payment(paymentSubmethod.Id, total, PaymentType.Cheque);
                    payment.Name = paymentSubmethod.Name;
                    this.paidsPaids.Add(payment);
                }
                else
                {
                    message = "Iznos kusura bezgotovinskih placanja veci od trenutno dozvoljenog";
                }
            }
            else
            {
                message = "Iznos placanja nije u dozvoljenim granicama";
            }
            return message;
        }



        /// <summary>
        /// Cashback check for an amount another form is about to add. Cashback is cards plus
        /// cheques plus amount minus Header, with amount counted for paymentType. Only validity is
        /// returned, not the message index.
        /// </summary>
        public bool ValidateCashback(PaymentMethod paymentType, decimal amount)
        {
            ErrorsValidation err = this.CheckCashback(this.paidsPaids.Cards + this.paidsPaids.Cheques + amount - this.paidsPaids.Header, amount, paymentType, 95);
            return err.IsValid;
        }

        /// <summary>
        /// Interactive terminal sale for the outstanding amount. On OK, earlier EFT payments are
        /// flagged, the result is added and exit is blocked. Afterwards, if the auto-finish setting
        /// is on, the list is covered and AutoCloseAllowed holds, the OK handler runs as if
        /// pressed.
        /// </summary>
        private void EftPayment()
        {
            this.AutoCloseOnEftPaymentAllowed = false;
            EftPayment eftPayment = new EftPayment(this.host, this.posTerminal, this.paidsPaids.Header - this.paidsPaids.Total, this, this.paidHeader, this.registeredLoyalty, this.printer);
            eftPayment.ShowDialog();
            if (eftPayment.DialogResult == DialogResult.OK)
            {
                this.DisableEftPayments();
                this.paidsPaids.Add(eftPayment.Result);
                this.SetExitEnabled(false);
            }
            this.AutoCloseOnEftPaymentAllowed = true;
            if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.FinishReceiptFromPaymentCollectionAuto) && this.paidsPaids.Ok && this.AutoCloseAllowed)
            {
                this.buttonOk_Clicked(null, null);
            }
        }

        /// <summary>
        /// Keeps the exitEnabled flag and the exit button's state in step.
        /// </summary>
        private void SetExitEnabled(bool enabled)
        {
            this.exitEnabled = enabled;
            this.buttonEnd.Enabled = enabled;
        }

        /// <summary>
        /// Sets bit 1 of Flags on each listed payment whose Id is the sector's EFT payment or an
        /// ECR method; paidsPaids_CurrentChanged then disables delete for it, and
        /// buttonDelete_Clicked skips the terminal void for it. Does nothing when no EFT payment is
        /// configured.
        /// </summary>
        private void DisableEftPayments()
        {
            if (this.host.User.Point.Sector.EftPayment == null)
            {
                return;
            }
            foreach (Payment payment in this.paidsPaids.List)
            {
                if (payment.Id == this.host.User.Point.Sector.EftPayment.Id || this.IsEftPaymentType(payment.Id))
                {
                    payment.Flags |= 1;
                }
            }
        }

        /// <summary>
        /// Internal-card payment from the scanned silent code. The card is looked up by ID first
        /// and, if that is not valid, through the SAP validator. A valid card opens
        /// InternalCardAmount with the outstanding amount, and the amount chosen there is booked on
        /// the selected submethod with the card code in its tag.
        /// </summary>
        private void SubpaidsPayments()
        {
            IValidateInternalCard validate;
            validate = new ValidateInternalCardID(this.host);
            InternalCard internalCard = validate.GetInternalCard(this.silent);
            // An error from the first lookup is shown, but the SAP lookup still runs when the card
            // is not valid.
            if (internalCard.ERROR != null)
            {
                MessageAlert.Show(this, internalCard.ERROR.Message);
            }
            if (!internalCard.VALID)
            {
                validate = new ValidateInternalCardSAP(this.host, this);
                internalCard = validate.GetInternalCard(this.silent);
                if (internalCard.ERROR != null)
                {
                    MessageAlert.Show(this, internalCard.ERROR.Message);
                    return;
                }
                if (!internalCard.VALID)
                {
                    return;
                }
            }
            // Loyalty-only submethods are refused here, after the card lookups have already run.
            if (this.subpaidsPaids.PaymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
            {
                Message.Show(this, Strings.List[0], Strings.List[342], Strings.List[517]);
                return;
            }
            try
            {
                // This voucher object only carries the card code as serial number and the amount
                // for the checks below; its validity runs from one day before to one day after
                // now.
                LoyaltyVoucher voucher = new LoyaltyVoucher(this.silent);
                voucher.Type = Albeno.Pos.LoyaltyVoucher.VoucherType.Long;
                voucher.SerialNumber = internalCard.CODE_ID;
                voucher.Amount = 0m;
                voucher.ValidFrom = DateTime.Now.AddDays(-1.0);
                voucher.ValidTo = DateTime.Now.AddDays(1.0);
                voucher.MinimalAmount = 0m;
                voucher.ControlDigit = 0;
                decimal paidCash = this.paidsPaids.Cashs;
                decimal paidCards = this.paidsPaids.Cards;
                decimal paidCheques = this.paidsPaids.Cheques;
                // Outstanding amount: due 100.00 with 30.00 on card and 20.00 in cash gives 50.00.
                // A negative value stops here; zero reaches the dialog and is stopped by the
                // amount check after it.
                decimal remainingAmount = this.paidsPaids.Header - (paidCards + paidCheques + paidCash);
                if (remainingAmount < 0m)
                {
                    Message.Show(this, Strings.List[0], "Plaćanje internom karticom", "Opcija nije dostupna, nema preostalog iznosa za plaćanje.");
                    return;
                }
                InternalCardAmount FRMiCardAmount;
                int dialogResult;
                FRMiCardAmount = new InternalCardAmount(this.host, remainingAmount, internalCard);

                try
                {
                    // The result and amount are copied out before the finally block disposes the
                    // dialog.
                    FRMiCardAmount.ShowDialog(this);
                    dialogResult = (int)FRMiCardAmount.DialogResult;
                    remainingAmount = FRMiCardAmount.AmountResult;
                }
                finally
                {
                    if (FRMiCardAmount != null)
                    {
                        ((IDisposable)FRMiCardAmount).Dispose();
                    }

                }
                // Only OK with a positive amount continues.
                if (dialogResult != (int)DialogResult.OK || remainingAmount <= 0m)
                {
                    return;
                }
                voucher.Amount = remainingAmount;
                Payment payment = null;
                // The mode decides the payment type; a Ptr other than 0, 1 or 2 leaves payment
                // null.
                switch (this.Ptr)
                {
                    case 0:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Cash);
                        break;

                    case 1:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Card);
                        break;

                    case 2:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Cheque);
                        break;
                }
                // The name shows the card's DATA_INFO and its code.
                payment.Name = this.subpaidsPaids.PaymentSubmethod.Name + string.Format("({0}  [{1}])", internalCard.DATA_INFO, voucher.SerialNumber);
                PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[payment.Id];
                if (voucher.Amount < limit.Start || voucher.Amount > limit.Stop)
                {
                    Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
                }
                else
                {
                    // 0x2b8 is 696, the same ptrMessage ChequeSCO uses. The card and cheque totals
                    // passed here were read before the dialog.
                    int ptr = this.Back(paidCards, paidCheques, voucher.Amount, limit, 0x2b8);
                    if (ptr > 0)
                    {
                        Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[ptr]);
                    }
                    else
                    {
                        // The card code goes into the first tag.
                        Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                        tag.Buffer = internalCard.CODE_ID;
                        payment.Tags = new Payment.TagCollection(null);
                        payment.Tags.Add(tag);
                        this.paidsPaids.Add(payment);
                    }
                }
            }
            catch (LoyaltyVoucherParserException exception)
            {
                // Parse errors add the exception text to the header.
                Message.Show(this, Strings.List[2], Strings.List[342] + "\n\n" + exception.Message, Strings.List[422]);
            }
        }

        /// <summary>
        /// Scanned loyalty voucher for the selected submethod. It picks the voucher type, validates
        /// and parses silent, and checks the voucher against the amount due and earlier use. After
        /// the range and cashback checks it adds the voucher as a payment of the mode's type,
        /// reserving it online first.
        /// </summary>
        private void LoyaltyVoucher()
        {
            if (this.subpaidsPaids.PaymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
            {
                Message.Show(this, Strings.List[0], Strings.List[342], Strings.List[517]);
                return;
            }
            // The type is chosen in the same order as in ChequeSCO.
            LoyaltyVoucherType voucherType = LoyaltyVoucherType.Default;
            if (subpaidsPaids.PaymentSubmethod.Id == 301)
            {
                voucherType = LoyaltyVoucherType.Super;
            }
            if (this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
            {
                voucherType = LoyaltyVoucherType.OnLineVoucher;
            }
            if (subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.ExternalOnLineVoucherPosTransactionId || subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.GiftVaucerOnLinePosTransakcija)
            {
                voucherType = LoyaltyVoucherType.ExternalOnLine;
            }
            // A failed Validate shows message 422 and leaves silent for Silent to clear.
            ILoyaltyVoucherParser parser = LoyaltyVoucherParserFactory.Create(this.silent, voucherType);
            if (!parser.Validate(this.silent))
            {
                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[422]);
                return;
            }
            try
            {
                LoyaltyVoucher voucher = parser.Parse(this.silent);
                Errors err = (Errors)LoyaltyVoucherValidator.Validate(voucher, this.paidsPaids.Header);
                if (err != null)
                {
                    // Expiry (698) gets its own header; other validator errors share one.
                    Message.Show(this, Strings.List[2], (err.Ptr == 698) ? Strings.List[700] : Strings.List[699], err.Message);
                    return;
                }
                err = (Errors)this.CheckVoucherAdded(voucher);
                if (err != null || (this.host.User.Point.CheckLoyaltyVoucher && this.host.CheckLoyaltyVoucher(voucher)))
                {
                    // The header and text distinguish a voucher already used in this form from one
                    // rejected by the host.
                    Message.Show(this, Strings.List[2], (err != null) ? Strings.List[699] : Strings.List[342], (err != null) ? err.Message : Strings.List[428]);
                    return;
                }
                decimal cards = this.paidsPaids.Cards;
                decimal cheques = this.paidsPaids.Cheques;
                Payment payment = null;
                // The amount joins cards or cheques according to the mode; in cash mode neither
                // total grows.
                switch (this.Ptr)
                {
                    case 0x00:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Cash);
                        break;
                    case 0x01:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Card);
                        cards += voucher.Amount;
                        break;
                    case 0x02:
                        payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucher.Amount, Albeno.Pos.Devices.PaymentType.Cheque);
                        cheques += voucher.Amount;
                        break;
                }


                // The name carries the voucher's serial number in brackets.
                payment.Name = this.subpaidsPaids.PaymentSubmethod.Name + " (" + voucher.SerialNumber + ")";
                PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[payment.Id];
                if ((voucher.Amount < limit.Start) || (voucher.Amount > limit.Stop))
                {
                    Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
                }
                else
                {
                    int ptr = this.Back(cards, cheques, voucher.Amount, limit, 0x2b8);
                    if (ptr > 0)
                    {
                        // On a cashback refusal the message includes the voucher amount.
                        Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[346].Replace("%1", voucher.Amount.ToString("N2", Digits.LocalFull)));
                    }
                    else
                    {
                        // The voucher is marked reserved online before it is added. The delete and
                        // exit paths call OnLineVoucherStatusChanger.VoucherStatusRevert for
                        // listed payments.
                        parser.ChangeStatusOnLine(this.silent, LoyaltyCardHelperUtil.VoucherStatusType.Reserated, this.host, false);
                        Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                        tag.Buffer = this.silent;
                        payment.Tags = new Payment.TagCollection(null);
                        payment.Tags.Add(tag);
                        payment.LoyaltyVoucher = voucher;
                        this.usedLoyaltyVouchers.Add(voucher);
                        this.paidsPaids.Add(payment);
                    }
                }
            }
            catch (LoyaltyVoucherParserException exception)
            {
                Message.Show(this, Strings.List[2], Strings.List[342], exception.Message);
            }
        }

        /// <summary>
        /// Returns Errors(697) when an equal voucher, by LoyaltyVoucher.Equals, was already applied
        /// in this form; otherwise returns null.
        /// </summary>
        private Errors CheckVoucherAdded(LoyaltyVoucher voucher)
        {
            foreach (LoyaltyVoucher usedVoucher in this.usedLoyaltyVouchers)
            {
                if (voucher.Equals(usedVoucher))
                {
                    return new Errors(697);
                }
            }
            return null;
        }

        /// <summary>
        /// Interprets the code collected in silent for the selected submethod, resetting silent to
        /// empty on most paths. Internal-card and loyalty submethods are handed off. The other
        /// branches decode by length and prefix: 16 digits starting with 7 for submethod 121, 27
        /// characters starting with 71 for the external voucher id, and 19 starting with 72 for the
        /// internal voucher id. Anything else shows message 343.
        /// </summary>
        private void Silent()
        {
            if (this.silent != null)
            {
                // The internal-card submethod takes any code; SubpaidsPayments does its own
                // validation.
                if (this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.InternalCardPosTransactionId)
                {
                    this.SubpaidsPayments();
                    this.silent = string.Empty;
                    return;
                }
                if (this.subpaidsPaids.PaymentSubmethod.Id == 301 || this.subpaidsPaids.PaymentSubmethod.Id == 201 || this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.ExternalOnLineVoucherPosTransactionId ||
                    this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.GiftVaucerOnLinePosTransakcija)
                {
                    // Loyalty submethods go to LoyaltyVoucher only when this check accepts the
                    // code; otherwise the code falls through to the length tests below.
                    if (VoucherSevenParserFactory.LoyaltyVoucherGeneralExceptions(silent, this.host.User.Point.Sector.LoyaltyCard))
                    {
                        LoyaltyVoucher();

                        this.silent = string.Empty;
                        return;
                    }
                }
                // Length is tested before SilentCheck, which reads index 15.
                if (this.silent.Length == 0x10 && this.silent[0] == '7' && (this.SilentCheck() && this.subpaidsPaids.PaymentSubmethod.Id == 121))
                {
                    try
                    {
                        // Fields by position: [1..7] stamp, [8..11] amount in whole units,
                        // [12..13] month, [14] last digit of the year, [15] check digit.
                        int stamp = int.Parse(this.silent.Substring(1, 7));
                        decimal amount = decimal.Parse(this.silent.Substring(8, 4), Digits.Neutral);
                        int month = int.Parse(this.silent.Substring(12, 2));
                        int year = int.Parse(this.silent.Substring(14, 1));
                        DateTime now = DateTime.Now;
                        int yearNow = now.Year;
                        // Expands the year digit. If the current year ends in 4, a scanned 5 maps
                        // to next year in the same decade, while a scanned 3 lands in the next
                        // decade, nine years ahead, and the four-year check below rejects it.
                        int yearLastDigit = int.Parse(yearNow.ToString().Substring(3, 1));
                        int yearPrefix = int.Parse(yearNow.ToString().Substring(0, 3));
                        if (yearLastDigit > year)
                        {
                            yearPrefix++;
                        }
                        year = (yearPrefix * 10) + year;
                        // A year more than four years from now in either direction is refused.
                        if (Math.Abs((int)(year - yearNow)) > 4)
                        {
                            Message.Show(this, Strings.List[2], "Rok važenja vaučera nije odgovarajući.", Strings.List[344]);
                            this.silent = string.Empty;
                            return;
                        }
                        // A zero amount is refused with message 344.
                        if (amount == 0m)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                            this.silent = string.Empty;
                            return;
                        }
                        // Valid through the end of the scanned month, so a voucher for the current
                        // month still passes.
                        if ((year > now.Year) || ((year == now.Year) && (month >= now.Month)))
                        {
                            decimal totalVaucher = 0m;
                            bool exists = false;
                            // Voucher payments of this kind are matched on Id 0x79 (121), the same
                            // submethod required above. The scanned code is compared against the
                            // first tag buffer of each one to block scanning the same voucher twice.
                            foreach (Payment voucher in this.paidsPaids.List)
                            {
                                if (voucher.Id == 0x79)
                                {
                                    // totalVaucher sums the earlier vouchers of this kind, so the
                                    // total with the new amount can be compared with the amount
                                    // due.
                                    totalVaucher += voucher.Total;
                                    if (voucher.Tags[0].Buffer.Equals(this.silent))
                                    {
                                        exists = true;
                                    }
                                }
                            }
                            if (!exists)
                            {
                                // CheckOverPayVoucher shows its own message, so only silent is
                                // reset here.
                                if (!this.CheckOverPayVoucher(amount))
                                {
                                    this.silent = string.Empty;
                                    return;
                                }

                                // Vouchers of this kind together may not exceed the amount due:
                                // with 100.00 due and 60.00 already scanned, a 50.00 voucher is
                                // refused.
                                if ((totalVaucher + amount) <= this.paidsPaids.Header)
                                {
                                    Payment payment = null;
                                    PaymentSubmethod paymentSubmethod = this.subpaidsPaids.PaymentSubmethod;
                                    // A loyalty-only submethod returns here without a payment and
                                    // without resetting silent.
                                    if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[0x206], Strings.List[0x205]);
                                        return;
                                    }
                                    switch (this.Ptr)
                                    {
                                        case 0x00:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cash);
                                            break;
                                        case 0x01:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Card);
                                            break;
                                        case 0x02:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cheque);
                                            break;
                                    }
                                    // The payment name carries the stamp padded to seven digits,
                                    // so 42 becomes 0000042.
                                    payment.Name = paymentSubmethod.Name + " (" + stamp.ToString("0000000") + ")";
                                    Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                                    tag.Buffer = this.silent;
                                    payment.Tags = new Payment.TagCollection(null);
                                    payment.Tags.Add(tag);
                                    this.paidsPaids.Add(payment);
                                    this.silent = string.Empty;
                                    return;
                                }
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[346].Replace("%1", amount.ToString("N2", Digits.LocalFull)));
                            }
                            else
                            {
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[347]);
                            }
                        }
                        else
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[345].Replace("%1", month + "/" + year));
                        }
                    }
                    catch
                    {
                        // Any parse or lookup exception in this branch shows message 344.
                        Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                    }
                }
                else if (this.silent.Length == 0x1b && (this.silent.Substring(0, 2) == "71" && this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.ExternalVoucherPosTransactionId))
                {
                    try
                    {
                        // These positional values are replaced by the parser's values before use,
                        // but a non-numeric field still throws here and ends in the catch with
                        // message 344.
                        int stamp = int.Parse(this.silent.Substring(2, 7));
                        decimal amount = decimal.Parse(this.silent.Substring(0x11, 5), Digits.Neutral);
                        int month = int.Parse(this.silent.Substring(0x16, 2));
                        int year = int.Parse(this.silent.Substring(0x18, 2));
                        DateTime now = DateTime.Now;
                        IVoucherSevenParser parser = VoucherSevenParserFactory.Create(this.silent);
                        IVoucherSeven parsed = parser.Parse(this.silent);
                        if (parsed.Error != null)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], parsed.Error.Message);
                            this.silent = string.Empty;
                            return;
                        }
                        // A code the parser could read only offline needs the cashier's
                        // confirmation; declining discards the scan.
                        if (parsed.OffLineStringParsed && !Permit.Show(this, Strings.List[0x36b], Strings.List[0x36c]))
                        {
                            this.silent = string.Empty;
                            return;
                        }
                        else
                        {
                            stamp = parsed.Id;
                            amount = parsed.Amount;
                            month = parsed.Month;
                            year = parsed.Year;
                        }

                        // A zero amount is refused with message 344.
                        if (amount == 0m)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                            this.silent = string.Empty;
                            return;
                        }
                        // Same month-end validity rule as the 16-digit branch, using the parsed
                        // month and year.
                        if ((year > now.Year) || ((year == now.Year) && (month >= now.Month)))
                        {
                            decimal totalVaucher = 0m;
                            bool exists = false;
                            foreach (Payment voucher in this.paidsPaids.List)
                            {
                                // The duplicate and total checks run over payments on the external
                                // voucher submethod.
                                if (voucher.Id == this.host.User.Point.ExternalVoucherPosTransactionId)
                                {
                                    totalVaucher += voucher.Total;
                                    if (voucher.Tags[0].Buffer.Equals(this.silent.ToString(CultureInfo.InvariantCulture)))
                                    {
                                        exists = true;
                                    }
                                }
                            }
                            if (!exists)
                            {
                                if (!this.CheckOverPayVoucher(amount))
                                {
                                    this.silent = string.Empty;
                                    return;
                                }

                                if ((totalVaucher + amount) <= this.paidsPaids.Header)
                                {
                                    // Host-side void check: Blocked and other non-OK statuses get
                                    // different texts, and both end the scan.
                                    VoucherLocalCheckStatus validateStatus = this.host.CheckVoidVoucher(this.silent);
                                    if (VoucherLocalCheckStatus.StatusOk != validateStatus)
                                    {
                                        Message.Show(this, Strings.List[2], Strings.List[342], validateStatus == VoucherLocalCheckStatus.Blocked ? Strings.List[0x310] : Strings.List[0x312]);
                                        this.silent = string.Empty;
                                        return;
                                    }
                                    Payment payment = null;
                                    PaymentSubmethod paymentSubmethod = this.subpaidsPaids.PaymentSubmethod;
                                    if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[0x206], Strings.List[0x205]);
                                        return;
                                    }
                                    switch (this.Ptr)
                                    {
                                        case 0x00:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cash);
                                            break;
                                        case 0x01:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Card);
                                            break;
                                        case 0x02:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cheque);
                                            break;
                                    }
                                    payment.Name = paymentSubmethod.Name + " (" + stamp.ToString("0000000") + ")";
                                    // Reserved online before being added, as in LoyaltyVoucher.
                                    parser.ChangeStatusOnLine(this.silent, LoyaltyCardHelperUtil.VoucherStatusType.Reserated, this.host, false);
                                    Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                                    tag.Buffer = this.silent;
                                    payment.Tags = new Payment.TagCollection(null);
                                    payment.Tags.Add(tag);
                                    this.paidsPaids.Add(payment);
                                    this.silent = string.Empty;
                                    return;
                                }
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[346].Replace("%1", amount.ToString("N2", Digits.LocalFull)));
                            }
                            else
                            {
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[347]);
                            }
                        }
                        else
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[345].Replace("%1", month + "/" + year));
                        }
                    }
                    catch
                    {
                        Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                    }
                }
                else if (this.silent.Length == 0x13 && (this.silent.Substring(0, 2) == "72" && this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.InternalVoucherPosTransactionId))
                {
                    try
                    {
                        int stamp = int.Parse(this.silent.Substring(2, 7));
                        decimal amount = decimal.Parse(this.silent.Substring(9, 5), Digits.Neutral);
                        int month = int.Parse(this.silent.Substring(14, 2));
                        int year = int.Parse(this.silent.Substring(0x10, 2));
                        DateTime now = DateTime.Now;
                        IVoucherSevenParser parser = VoucherSevenParserFactory.Create(this.silent);
                        IVoucherSeven parsed = parser.Parse(this.silent);
                        if (parsed.Error != null)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], parsed.Error.Message);
                            this.silent = string.Empty;
                            return;
                        }

                        if (parsed.OffLineStringParsed && !Permit.Show(this, Strings.List[0x36b], Strings.List[0x36c]))
                        {
                            this.silent = string.Empty;
                            return;
                        }
                        else
                        {
                            stamp = parsed.Id;
                            amount = parsed.Amount;
                            month = parsed.Month;
                            year = parsed.Year;
                        }
                        if (amount == 0m)
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                            this.silent = string.Empty;
                            return;
                        }
                        if ((year > now.Year) || ((year == now.Year) && (month >= now.Month)))
                        {
                            decimal totalVaucher = 0m;
                            bool exists = false;
                            foreach (Payment voucher in this.paidsPaids.List)
                            {
                                if (voucher.Id == this.host.User.Point.InternalVoucherPosTransactionId)
                                {
                                    totalVaucher += voucher.Total;
                                    if (voucher.Tags[0].Buffer.Equals(this.silent.ToString(CultureInfo.InvariantCulture)))
                                    {
                                        exists = true;
                                    }
                                }
                            }
                            if (!exists)
                            {
                                if (!this.CheckOverPayVoucher(amount))
                                {
                                    this.silent = string.Empty;
                                    return;
                                }

                                if ((totalVaucher + amount) <= this.paidsPaids.Header)
                                {
                                    VoucherLocalCheckStatus validateStatus = this.host.CheckVoidVoucher(this.silent);
                                    if (VoucherLocalCheckStatus.StatusOk != validateStatus)
                                    {
                                        Message.Show(this, Strings.List[2], Strings.List[342], validateStatus == VoucherLocalCheckStatus.Blocked ? Strings.List[0x310] : Strings.List[0x312]);
                                        this.silent = string.Empty;
                                        return;
                                    }
                                    Payment payment = null;
                                    PaymentSubmethod paymentSubmethod = this.subpaidsPaids.PaymentSubmethod;
                                    if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                                    {
                                        Message.Show(this, Strings.List[0], Strings.List[0x206], Strings.List[0x205]);
                                        return;
                                    }
                                    switch (this.Ptr)
                                    {
                                        case 0x00:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cash);
                                            break;
                                        case 0x01:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Card);
                                            break;
                                        case 0x02:
                                            payment = new Payment(paymentSubmethod.Id, amount, Albeno.Pos.Devices.PaymentType.Cheque);
                                            break;
                                    }
                                    payment.Name = paymentSubmethod.Name + " (" + stamp.ToString("0000000") + ")";
                                    parser.ChangeStatusOnLine(this.silent, LoyaltyCardHelperUtil.VoucherStatusType.Reserated, this.host, false);
                                    Payment.Tag tag = new Payment.Tag(new PaymentMethod.Tag(0x33b, string.Empty, null));
                                    tag.Buffer = this.silent;
                                    payment.Tags = new Payment.TagCollection(null);
                                    payment.Tags.Add(tag);
                                    this.paidsPaids.Add(payment);
                                    this.silent = string.Empty;
                                    return;
                                }
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[346].Replace("%1", amount.ToString("N2", Digits.LocalFull)));
                            }
                            else
                            {
                                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[347]);
                            }
                        }
                        else
                        {
                            Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[345].Replace("%1", month + "/" + year));
                        }
                    }
                    catch
                    {
                        Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[344]);
                    }
                }
                else
                {
                    // The code does not match the format of the selected submethod.
                    Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[343]);
                }
            }
            // Reached after the branches that only show a message; silent goes back to empty, so
            // scan mode stays on.
            this.silent = string.Empty;
        }

        /// <summary>
        /// Runs the range and cashback checks for a scanned amount before it is added, showing its
        /// own message and returning false on refusal. The Payment built here only supplies the Id
        /// for the limit lookup and is not added.
        /// </summary>
        private bool CheckOverPayVoucher(decimal voucherAmount)
        {
            decimal paidCards = this.paidsPaids.Cards;
            decimal paidCheques = this.paidsPaids.Cheques;
            Payment payment = null;
            // The mode decides whether the amount counts as card or cheque in Back; in cash mode
            // neither total grows.
            switch (this.Ptr)
            {
                case 0x00:
                    payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucherAmount, Albeno.Pos.Devices.PaymentType.Cash);
                    break;
                case 0x01:
                    payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucherAmount, Albeno.Pos.Devices.PaymentType.Card);
                    paidCards += voucherAmount;
                    break;
                case 0x02:
                    payment = new Payment(this.subpaidsPaids.PaymentSubmethod.Id, voucherAmount, Albeno.Pos.Devices.PaymentType.Cheque);
                    paidCheques += voucherAmount;
                    break;
            }
            PaymentMethod limit = this.host.User.Point.Sector.PaymentMethods[payment.Id];
            if ((voucherAmount < limit.Start) || (voucherAmount > limit.Stop))
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[94]);
                return false;
            }
            int ptr = this.Back(paidCards, paidCheques, voucherAmount, limit, 0x2b8);
            if (ptr > 0)
            {
                Message.Show(this, Strings.List[2], Strings.List[342], Strings.List[346].Replace("%1", voucherAmount.ToString("N2", Digits.LocalFull)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check for the 16-digit voucher code. Every character must be a digit; positions 0..14
        /// are then weighted 1, 7, 3 in repeating groups and summed, and the remainder mod 11
        /// decides the expected last digit.
        /// </summary>
        private bool SilentCheck()
        {
            for (int i = 0; i < this.silent.Length; i++)
            {
                if (!char.IsDigit(this.silent[i]))
                {
                    return false;
                }
            }
            int w = 0;
            // m takes the values 0, 3, 6, 9 and 12, covering positions 0 to 14.
            for (int m = 0; m < 13; m += 3)
            {
                w += this.silent[m] - '0';
                w += (this.silent[m + 1] - '0') * 7;
                w += (this.silent[m + 2] - '0') * 3;
            }
            // Remainder 1 has no valid check digit and remainder 0 expects 0; otherwise the check
            // digit must be 11 minus the remainder, so a sum of 50 (remainder 6) expects 5.
            int r = w % 11;
            int c = this.silent[15] - '0';
            if (r == 1)
            {
                return false;
            }
            if (r != 0)
            {
                if (c == (11 - r))
                {
                    return true;
                }
            }
            else if (c == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables or disables the three mode buttons and stores each state in its Tag.
        /// paidsPaids_CurrentChanged reads the card and cheque Tags back when it re-enables
        /// buttons, so a card or cheque button disabled here stays disabled.
        /// </summary>
        public void PaymentActivator(bool cash, bool cheque, bool card)
        {
            this.pushCash.Enabled = cash;
            this.pushCash.Tag = this.pushCash.Enabled;
            this.pushCheque.Enabled = cheque;
            this.pushCheque.Tag = this.pushCheque.Enabled;
            this.pushCard.Enabled = card;
            this.pushCard.Tag = this.pushCard.Enabled;
        }

        /// <summary>
        /// Replaces the validator used by OK, the exit button and Escape.
        /// </summary>
        public void PaymentListValidator(IPaymentListValidator validator)
        {
            this.validator = validator;
        }

        /// <summary>
        /// Prepares the mode buttons and optionally adds a first payment. Card and cheque modes are
        /// disabled when the sector has no submethods of that kind, and the resulting states go
        /// into the Tags. Cash is then pressed, which through pushCash_PushChanged sets Ptr 0 and
        /// lists the cash submethods. Called after PaymentActivator, it can only disable further.
        /// </summary>
        public void Start(Payment anchor)
        {
            if (this.host.User.Point.Sector.Cards.PaymentSubethods.Count == 0)
            {
                this.pushCard.Enabled = false;
            }
            this.pushCard.Tag = this.pushCard.Enabled;
            if (this.host.User.Point.Sector.Cheques.PaymentSubethods.Count == 0)
            {
                this.pushCheque.Enabled = false;
            }
            this.pushCheque.Tag = this.pushCheque.Enabled;
            this.pushCash.Pushed = true;
            if (anchor != null)
            {
                this.paidsPaids.Add(anchor);
            }
        }

        /// <summary>
        /// F2, F3 and F4 press the cash, card and cheque modes when they are enabled. F6 is checked
        /// separately and runs OK when the OK button is enabled.
        /// </summary>
        public void OnShortCutKey(Keys keyPressed)
        {
            if ((keyPressed == Keys.F2) && this.pushCash.Enabled)
            {
                this.pushCash.Pushed = true;
            }
            else if ((keyPressed == Keys.F3) && this.pushCard.Enabled)
            {
                this.pushCard.Pushed = true;
            }
            else if ((keyPressed == Keys.F4) && this.pushCheque.Enabled)
            {
                this.pushCheque.Pushed = true;
            }
            if ((keyPressed == Keys.F6) && this.buttonOk.Enabled)
            {
                this.buttonOk_Clicked(null, null);
            }
        }

        /// <summary>
        /// Shortcut keys are routed only on touch screens; the key is reported as handled either
        /// way.
        /// </summary>
        protected override bool OnKeyUp(Keys keys)
        {
            if (!Base.Touch)
            {
                return true;
            }
            this.OnShortCutKey(keys);
            return true;
        }

        /// <summary>
        /// Checks that an amount fits the digit width: the value passed through Fiscals.PaidFilter
        /// and printed with the neutral culture may be at most header + 3 characters. With header
        /// 6, "123456.78" (9 characters) passes and "1234567.00" fails. Any exception gives false.
        /// </summary>
        public static bool PaidHeader(decimal paid, int header)
        {
            try
            {
                string value = Albeno.Pos.Devices.Fiscals.PaidFilter(paid).ToString(Digits.Neutral);
                if (value.Length <= (header + 3))
                {
                    return true;
                }
            }
            catch
            {              
            }
            return false;
        }

        /// <summary>
        /// Creates and lays out the controls: the payment list on the left 360 pixels, and on the
        /// right a panel with the submethod list, the amount entry and the button holder. Delete,
        /// OK and list browsing start disabled, and the list's Header starts at zero until a
        /// constructor sets it.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager resources = new ResourceManager(typeof(Paids));

            this.panelPaids = new Panel();

            this.pictureLoading = new PictureBox();
            this.subpaidsPaids = new Albeno.Pos.UI.Controls.Subpaids();
            this.paidPaids = new Albeno.Pos.UI.Controls.Paid();
            this.holderPaids = new Panel();
            this.buttonDelete = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.pushList = new Albeno.Pos.UI.Controls.Push();
            this.pushCheque = new Albeno.Pos.UI.Controls.Push();
            this.pushCard = new Albeno.Pos.UI.Controls.Push();
            this.pushCash = new Albeno.Pos.UI.Controls.Push();
            this.digitsPaids = new Albeno.Pos.UI.Controls.Digits();
            this.paidsPaids = new Albeno.Pos.UI.Controls.Paids();

            this.panelPaids.SuspendLayout();
            this.holderPaids.SuspendLayout();
            base.SuspendLayout();
            this.panelPaids.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.panelPaids.Controls.Add(this.pictureLoading);
            this.panelPaids.Controls.Add(this.subpaidsPaids);
            this.panelPaids.Controls.Add(this.paidPaids);
            this.panelPaids.Controls.Add(this.holderPaids);
            this.panelPaids.Location = new Point(360, 0);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new Size(440, 600);
            this.panelPaids.TabIndex = 0;

            this.pictureLoading.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.pictureLoading.BackColor = Color.White;
            this.pictureLoading.Image = ((Image)(resources.GetObject("pictureLoading.Image")));
            this.pictureLoading.Location = new Point(400, 321);
            this.pictureLoading.Name = "pictureLoading";
            this.pictureLoading.Size = new Size(32, 32);
            this.pictureLoading.TabIndex = 4;
            this.pictureLoading.TabStop = false;
            this.pictureLoading.Visible = false;
            this.subpaidsPaids.Dock = DockStyle.Fill;
            this.subpaidsPaids.Location = new Point(0, 0);
            this.subpaidsPaids.Name = "subpaidsPaids";
            this.subpaidsPaids.Size = new Size(440, 314);
            this.subpaidsPaids.TabIndex = 3;
            this.subpaidsPaids.CurrentChanged += new EventHandler(this.subpaidsPaids_CurrentChanged);
            this.subpaidsPaids.DoubleClick += new EventHandler(this.subpaidsPaids_DoubleClick);
            this.paidPaids.Dock = DockStyle.Bottom;
            this.paidPaids.Location = new Point(0, 314);
            this.paidPaids.Name = "paidPaids";
            this.paidPaids.Size = new Size(440, 0x2e);
            this.paidPaids.TabIndex = 2;
            this.paidPaids.EditsEnter += new EventHandler(this.paidPaids_EditsEnter);
            this.holderPaids.Controls.Add(this.buttonDelete);
            this.holderPaids.Controls.Add(this.buttonEnd);
            this.holderPaids.Controls.Add(this.buttonOk);
            this.holderPaids.Controls.Add(this.pushList);
            this.holderPaids.Controls.Add(this.pushCheque);
            this.holderPaids.Controls.Add(this.pushCard);
            this.holderPaids.Controls.Add(this.pushCash);
            this.holderPaids.Controls.Add(this.digitsPaids);
            this.holderPaids.Dock = DockStyle.Bottom;
            this.holderPaids.Location = new Point(0, 360);
            this.holderPaids.Name = "holderPaids";
            this.holderPaids.Size = new Size(440, 240);
            this.holderPaids.TabIndex = 0;
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Location = new Point(0, 60);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Ptr = 0x5d;
            this.buttonDelete.Size = new Size(80, 60);
            this.buttonDelete.TabIndex = 22;
            this.buttonDelete.Clicked += new EventHandler(this.buttonDelete_Clicked);
            this.buttonEnd.Location = new Point(0, 180);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 0x24;
            this.buttonEnd.Size = new Size(80, 60);
            this.buttonEnd.TabIndex = 0x18;
            this.buttonEnd.Clicked += new EventHandler(this.buttonEnd_Clicked);
            this.buttonOk.Enabled = false;
            this.buttonOk.Location = new Point(0, 120);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 0x2f;
            this.buttonOk.Size = new Size(80, 60);
            this.buttonOk.TabIndex = 0x17;
            this.buttonOk.Clicked += new EventHandler(this.buttonOk_Clicked);
            this.pushList.Enabled = false;
            this.pushList.Location = new Point(0, 0);
            this.pushList.Name = "pushList";
            this.pushList.Ptr = 0x29;
            this.pushList.Size = new Size(0x50, 60);
            this.pushList.TabIndex = 0x15;
            this.pushList.PushChanged += new EventHandler(this.pushList_PushChanged);
            this.pushCheque.Location = new Point(80, 160);
            this.pushCheque.Name = "pushCheque";
            this.pushCheque.Ptr = 0x5c;
            this.pushCheque.Related = true;
            this.pushCheque.Size = new Size(120, 80);
            this.pushCheque.TabIndex = 20;
            this.pushCheque.PushChanged += new EventHandler(this.pushCheque_PushChanged);
            this.pushCard.Location = new Point(80, 80);
            this.pushCard.Name = "pushCard";
            this.pushCard.Ptr = 0x5b;
            this.pushCard.Related = true;
            this.pushCard.Size = new Size(120, 80);
            this.pushCard.TabIndex = 0x13;
            this.pushCard.PushChanged += new EventHandler(this.pushCard_PushChanged);
            this.pushCash.Location = new Point(80, 0);
            this.pushCash.Name = "pushCash";
            this.pushCash.Ptr = 90;
            this.pushCash.Related = true;
            this.pushCash.Size = new Size(120, 80);
            this.pushCash.TabIndex = 0x12;
            this.pushCash.PushChanged += new EventHandler(this.pushCash_PushChanged);
            this.digitsPaids.Location = new Point(200, 0);
            this.digitsPaids.Name = "digitsPaids";
            this.digitsPaids.Size = new Size(240, 240);
            this.digitsPaids.TabIndex = 13;
            this.paidsPaids.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.paidsPaids.Enabled = false;
            Albeno.Pos.UI.Controls.Paids paidsControl = this.paidsPaids;
            int[] bits = new int[] { 0, 0, 0, 0 };
            paidsControl.Header = new decimal(bits);
            this.paidsPaids.Location = new Point(0, 0);
            this.paidsPaids.Name = "paidsPaids";
            this.paidsPaids.Size = new Size(360, 600);
            this.paidsPaids.TabIndex = 1;
            this.paidsPaids.CurrentChanged += new EventHandler(this.paidsPaids_CurrentChanged);
            base.AutoScaleBaseSize = new Size(5, 14);
            base.ClientSize = new Size(800, 600);
            base.Controls.Add(this.paidsPaids);
            base.Controls.Add(this.panelPaids);
            base.Name = "Paids";
            this.panelPaids.ResumeLayout(false);
            this.holderPaids.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Browsing mode. Pressing the list button enables paidsPaids so a payment can be selected;
        /// leaving browsing re-enables exit only if no EFT payment is listed.
        /// </summary>
        private void pushList_PushChanged(object sender, EventArgs e)
        {
            this.paidsPaids.Enabled = this.pushList.Pushed;
            
            if (this.pushList.Pushed == false)
            {
                this.SetExitEnabled(!this.HasEftPayments());
            }
        }

        /// <summary>
        /// Confirmation with three possible results and custom button texts, used by the ProfitApp
        /// cancel retry loop.
        /// </summary>
        private ThreeStateResultType PermitDialogOnRepeat(IWin32Window owner, string message, string footer)
        {
            Permit permit = new Permit(message, footer, true);
            permit.CustomButtonText(0x278, 6);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);
            return permit.Result;
        }


        /// <summary>
        /// Deletes the selected payment, reversing it first where needed. Instant payments are
        /// refused, ProfitApp payments are cancelled with the service, the tax-free payment closes
        /// the form instead, returned-goods payments are refused, unflagged EFT payments are voided
        /// on the terminal, and online vouchers get their status reverted. After the delete, the
        /// payment's voucher is released and the exit state is recomputed.
        /// </summary>
        private void buttonDelete_Clicked(object sender, EventArgs e)
        {
            // -1 means no payment is selected.
            if (this.paidsPaids.Current == -1)
            {
                return;
            }
            Payment anchorItem = this.paidsPaids.List[this.paidsPaids.Current];
            if (null != this.host.User.Point.Sector.InstantPayment && anchorItem.Id == this.host.User.Point.Sector.InstantPayment.Id)
            {
                MessageAlert.Show(this, "Brisanje instant plaćanja trenutno nije dozvoljeno. Idite na naplatu računa.");
                return;
            }
            else if (null != this.host.User.Point.Sector.ProfitApp && anchorItem.Id == this.host.User.Point.Sector.ProfitApp.Id)
            {
                if (!Permit.Show(this, "Transakcija će biti stornirana!", "Nastaviti?"))
                {
                    return;
                }
                // The wait window stays up for the whole retry loop and closes only after it.
                Wait wait = Wait.Show("STORNIRANJE TRANSAKCIJE U TOKU...MOLIM SAČEKAJTE");
                ProfitAppCommandDeletePayment deleteProfitApp = new ProfitAppCommandDeletePayment(this.host, anchorItem.PaymentsCashBackCancelParameter);
                // response is -1 after a successful cancel, a positive retry count while
                // repeating, and 0 to stop.
                int response = 0;
                do
                {
                    ProfitAppCancelResponceError respCancel = deleteProfitApp.Request();
                    if (respCancel.Error != null)
                    {
                        // Only timeouts and errors offer a retry: Ok increments response and
                        // loops, and Cancel sets it to 0. The third result leaves response
                        // unchanged, so the loop stops on a first attempt but repeats after an
                        // earlier retry.
                        if (respCancel.StatusType == ProfitAppStatusType.Timeout || respCancel.StatusType == ProfitAppStatusType.Error)
                        {
                            Logger.Log.InfoFormat("Delete profitApp transaction --> profitAppPayment.StatusType = " + respCancel.StatusType, new object[] { });
                            ThreeStateResultType Permit2 = PermitDialogOnRepeat(this, (respCancel.Error == null) ? "Predviđeno vreme za komunikaciju sa servisom je isteklo." : respCancel.Error.Message, "Ponoviti pokušaj storno transakcije?");
                            
                            if (ThreeStateResultType.Cancel == Permit2)
                            {
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids Delete profitApp Payment", new object[] { });
                                response = 0;
                            }
                            if (Permit2 == ThreeStateResultType.Ok)
                            {
                                response++;
                                Logger.Log.InfoFormat("Generating ProfitApps in Paids Delete profitApp Payment....repeated call => " + response, new object[] { });
                            }
                        }
                        else
                        {
                            // Any other failure refuses the delete and shows the service message.
                            MessageAlert.Show(this, "Brisanje plaćanja profitApp bodovima nije dozvoljeno. Idite na naplatu računa." + Environment.NewLine + respCancel.Error.Message);
                            response = 0;
                        }
                    }
                    else
                    {
                        Logger.Log.InfoFormat("Delete profitApp transaction --> successfully removed", new object[] { });
                        response = -1; //OK
                    }
                }
                while (response > 0);
                wait.Hide();
                wait.Close();

                // Any outcome other than a successful cancel keeps the payment. After a successful
                // cancel, the checks below still run before the delete.
                if (response != -1)
                {
                    return;
                }
			}
            // The tax-free payment is removed only when it is the sole payment, and then by
            // closing the form back to the receipt items rather than through Delete.
            if (null != this.host.User.Point.Sector.PaymentTaxFree && anchorItem.Id == this.host.User.Point.Sector.PaymentTaxFree.Id)
            {
                if (this.paidsPaids.List.Count > 1)
                {
                    MessageAlert.Show(this, "Brisanje načina plaćanja - oslobođeno poreza dozvoljeno je isključivo ukoliko ne postoje druge vrste plaćanja u listi.");
                    return;
                }

                if (false == Permit.Show(this, "Sledi povratak u stavke računa", "Nastaviti?"))
                {
                    return;
                }
                this.Close();
                return;
            }
           
            // IsBacksPayment shows its own alert.
            if (this.IsBacksPayment(anchorItem))
            {
                return;
            }
            

            if (null != this.host.User.Point.Sector.EftPayment)
            {
                if (anchorItem.Id == this.host.User.Point.Sector.EftPayment.Id || this.IsEftPaymentType(anchorItem.Id))
                {
                    // Flagged EFT payments (bit 1, set by DisableEftPayments) skip the terminal
                    // void and go straight to the delete.
                    if ((anchorItem.Flags & 1) == 0)
                    {
                        string authNumber = null;
                        string cardNumber = null;
                        try
                        {
                            // Tag 827 holds the card number and tag 3486 the authorization number;
                            // a failure while reading the tags leaves them null.
                            foreach (Payment.Tag tag in anchorItem.Tags)
                            {
                                switch (tag.Ptr.Ptr)
                                {
                                    case 827:
                                        cardNumber = tag.Buffer;
                                        break;
                                    case 3486:
                                        authNumber = tag.Buffer;
                                        break;
                                }
                            }
                        }
                        catch { }
                        Wait waitVoid = Wait.Show(Strings.List[486]);
                        try
                        {
                            // The terminal void runs only when both numbers are present and the
                            // authorization is not the RUČNO! marker. Otherwise only the void
                            // record below is stored and the payment is deleted.
                            if (!(authNumber == null || cardNumber == null || authNumber.ToUpper() == "RUČNO!"))
                            {
                                // Negative amount for the void slip.
                                decimal price = new decimal(-1) * anchorItem.Total;
                                // The terminal finds the sale by the transaction number it gave it (ePay by its invoice number).
                                string transactionNumber = anchorItem.EftTransactionDataReceived?.TransactionNumber;
                                AuthorizationReponse voidPrevious = PosTerminalVoidLastManager.VoidLast(this.posTerminal, authNumber, transactionNumber, Converter.Convert2Int(transactionNumber), anchorItem.Total);

                                // True when the terminal answered and the parser does not mark its
                                // flag as rejected; on that path the original slip is reprinted
                                // before the void slip.
                                bool RejectTransaction = voidPrevious != null && !EftPaymentProtocolExceptionMessageParser.RejectTransaction(voidPrevious.TransactionFlag);

                                if (RejectTransaction)
                                {
                                    EftPaymentPrintSlip.Print(anchorItem, printer, 2); 
                                    Message.Show(this, Strings.List[1], "Transakcija uspešno stornirana", "Isečak osriginalne transakcije poslat na štampu, sledi štampa storno transakcije");
                                }

                                // The void slip is printed whatever the outcome; an unsuccessful
                                // void then shows a message and keeps the payment.
                                INonFiscalPrintManager nonFiscalPrintManager = new NonFiscalPrintFactory().Create
                             (host, voidPrevious, EftTransactionType.VoidLast,
                              price.ToString("0.00", Digits.Local), 0, ((FiscalBase)printer).PaperWidth, posTerminal);

                                IPosTerminalNonFiscalPrintManager posTerminalNonFiscalPrintManager =
                                   new PosTerminalNonFiscalPrintManagerFactory().Create(
                                       this.posTerminal, this, this.printer,
                                       "Plaćanje karticom - storno");

                                posTerminalNonFiscalPrintManager.Print(nonFiscalPrintManager, 2);
                                Message.Show(this, Strings.List[1], string.Empty, "Isečak stornirane transakcije poslat na štampu");

                                if (!RejectTransaction)
                                {
                                    waitVoid.Hide();
                                    waitVoid.Close();
                                    Message.Show(this, Strings.List[0], Strings.List[486], "Storniranje transakcije neuspešno.");
                                    return;
                                }
                            }
                        }
                        catch (PosTerminalTransactionRejectedException)
                        {
                            // A rejected void records a VoidLast entry with code 2 on the host and
                            // keeps the payment.
                            waitVoid.Hide();
                            this.host.SetEftTransactionDataReceived(new EftTransactionDataReceived(EftTransactionType.VoidLast, anchorItem.Total, Albeno.Pos.Devices.PaymentType.Card, "", "", true, "",
                                                                                                   "", 2, "voidPrevious", string.Empty, null), null, 0L);
                            Message.Show(this, Strings.List[0], Strings.List[486], "Storniranje transakcije prekinuto.");
                            return;
                        }
                        catch (PosTerminalException)
                        {
                            // A terminal error records code 3 and keeps the payment.
                            waitVoid.Hide();
                            this.host.SetEftTransactionDataReceived(new EftTransactionDataReceived(EftTransactionType.VoidLast, anchorItem.Total, Albeno.Pos.Devices.PaymentType.Card, "", "", true, "",
                                                                                                   "", 3, "voidPrevious", string.Empty, null), null, 0L);
                            Message.Show(this, Strings.List[0], Strings.List[486], "Storniranje transakcije prekinuto.");
                            return;
                        }
                        waitVoid.Close();
                        try
                        {
                            // The stored transaction data is relabelled as VoidLast and passed to
                            // the host; errors here do not stop the delete.
                            if (null != anchorItem.EftTransactionDataReceived)
                            {
                                EftTransactionDataReceived byteData = anchorItem.EftTransactionDataReceived;
                                byteData.Id = EftTransactionType.VoidLast;
                                byteData.Name = "voidPrevious";
                                this.host.SetEftTransactionDataReceived(byteData, null, 0L);
                            }
                        }
                        catch { }
                    }
                }
            }

            // A failed status revert only warns; the payment is still deleted.
            if (!OnLineVoucherStatusChanger.VoucherStatusRevert(anchorItem, this.host))
            {
                Message.Show(this, Strings.List[0], Strings.List[0x309], Strings.List[0x30a]);
            }
            // Delete removes the current payment and returns it. Its loyalty voucher is released
            // so the same voucher can be scanned again.
            Payment deletedPayment = this.paidsPaids.Delete();
            if ((deletedPayment != null) && (deletedPayment.LoyaltyVoucher != null))
            {
                this.usedLoyaltyVouchers.Remove(deletedPayment.LoyaltyVoucher);
            }
            // Exit stays blocked while any EFT payment remains.
            this.SetExitEnabled(!this.HasEftPayments());
        }

        /// <summary>
        /// True when the Id belongs to one of the sector's ECR payment methods; an exception counts
        /// as false.
        /// </summary>
        private bool IsEftPaymentType(int checkPaymentId)
        {
            bool isEftPayment = false;
            try
            {
                for (int i = 0; i < this.host.User.Point.Sector.PaymentMethodsECR.Count; i++)
                {
                    if (this.host.User.Point.Sector.PaymentMethodsECR[i].Id == checkPaymentId)
                    {
                        isEftPayment = true;
                        break;
                    }
                }
            }
            catch
            {
                isEftPayment = false;
            }
            return isEftPayment;
        }
        /// <summary>
        /// True when any listed payment is the sector's EFT payment or an ECR method; false when no
        /// EFT payment is configured.
        /// </summary>
        private bool HasEftPayments()
        {
            if (null == this.host.User.Point.Sector.EftPayment)
            {
                return false;
            }
            foreach (Payment payment in this.paidsPaids.List)
            {
                if (payment.Id == this.host.User.Point.Sector.EftPayment.Id || this.IsEftPaymentType(payment.Id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows an alert and returns true when the payment is the default or return-goods payment
        /// of the returned-goods configuration. A missing configuration or an exception gives
        /// false.
        /// </summary>
        private bool IsBacksPayment(Payment checkPayment)
        {
            try
            {
                if (this.configBacks2Pay != null)
                {
                    bool allert = false;
                    if (this.configBacks2Pay.BacksPaymentDefault != null)
                    {
                        if (this.configBacks2Pay.BacksPaymentDefault.Id == checkPayment.Id)
                        {
                            allert = true;
                        }
                    }
                    if (this.configBacks2Pay.BacksPaymentReturnGoods != null)
                    {
                        if (this.configBacks2Pay.BacksPaymentReturnGoods.Id == checkPayment.Id)
                        {
                            allert = true;
                        }
                    }
                    if (allert)
                    {
                        MessageAlert.Show(this, "VRSTE PLAĆANJA KOJE SU VEZANE ZA POVRAT NIJE MOGUĆE OBRISATI.\n\n(ukoliko ste odustali od prodaje, naplatiti račun i naknadno ga stornirati)");
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Same match as IsBacksPayment, but over the whole list and without an alert.
        /// </summary>
        private bool HasBacksPayments()
        {
            try
            {
                if (this.configBacks2Pay != null)
                {
                    foreach (Payment payment in this.paidsPaids.List)
                    {
                        if (this.configBacks2Pay.BacksPaymentDefault != null)
                        {
                            if (this.configBacks2Pay.BacksPaymentDefault.Id == payment.Id)
                            {
                                return true;
                            }
                        }
                        if (this.configBacks2Pay.BacksPaymentReturnGoods != null)
                        {
                            if (this.configBacks2Pay.BacksPaymentReturnGoods.Id == payment.Id)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Blocks leaving: on the first instant or ProfitApp payment found, shows a message naming
        /// it and returns true.
        /// </summary>
        private bool HasInstantPayment()
        {
            foreach (Payment payment in this.paidsPaids.List)
            {
                if (null != this.host.User.Point.Sector.InstantPayment && payment.Id == this.host.User.Point.Sector.InstantPayment.Id)
                {
                    Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", string.Format("U listi postoje instrumenti plaćanja{0}{1}", Environment.NewLine, payment.Name));
                    return true;
                }
                else if (null != this.host.User.Point.Sector.ProfitApp && payment.Id == this.host.User.Point.Sector.ProfitApp.Id)
                {
                    Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", string.Format("U listi postoje instrumenti plaćanja{0}{1}", Environment.NewLine, payment.Name));
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Leaves the form without finishing, after several guards: exit must be enabled, no
        /// instant, ProfitApp or returned-goods payment may be listed, the validator must accept
        /// result, and the NoExit layouts refuse while any payment is listed. Online vouchers are
        /// reverted before closing, and result keeps whatever OK or an SCO constructor stored.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (!this.exitEnabled)
            {
                return;
            }

            if (this.HasInstantPayment())
            {
                return;
            }

            if (this.HasBacksPayments())
            {
                Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", string.Format("U listi postoje instrumenti plaćanja vezana za zamenu robe.", Environment.NewLine));
                return;
            }

            // result is the list from the last OK or SCO constructor, or null when neither has
            // stored it.
            Errors err = this.validator.Validate(this.result);
            if (null != err)
            {
                MessageAlert.Show(this, err.Message);                
                return;
            }

            if (this.iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.NoExitOnPaymentsCollectionFilled || this.iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.TaxAndNoExitOnPaymentsCollectionFilled)
            {
                if (this.paidsPaids.Total > 0)
                {
                    Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", "U listi postoje instrumenti plaćanja");
                    return;
                }
            }
            // Reverts online voucher reservations for all listed payments; a failure only warns
            // before the close.
            if (paidsPaids.Total > 0 && !OnLineVoucherStatusChanger.VoucherStatusRevert(this.paidsPaids.List, this.host))
            {
                Message.Show(this, Strings.List[0], Strings.List[0x309], Strings.List[0x30a]);
            }
            this.Close();
        }

        /// <summary>
        /// Stores the current list in result before validating, so a refused OK still leaves it
        /// set. On success the pending returned-goods message is shown once, and the form closes
        /// when CloseOnOk allows.
        /// </summary>
        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            this.result = this.paidsPaids.List;
            Errors err = this.validator.Validate(this.result);
            if (null != err)
            {
                MessageAlert.Show(this, err.Message);                
                return;
            }
            if (this.infoPoruka.Length > 0)
            {
                MessageAlert.Show(this, this.infoPoruka);
                this.infoPoruka = string.Empty;
            }
            if (this.CloseOnOk)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Handles a confirmed entry in the amount control. It acts only for a positive amount
        /// while the list does not yet cover the amount due. It checks the digit width and the
        /// border cap, refuses the instant-payment submethod and, without registered loyalty,
        /// loyalty-only submethods, then hands over to Cash, Card or Cheque according to Ptr.
        /// </summary>
        private void paidPaids_EditsEnter(object sender, EventArgs e)
        {
            if (this.paidPaids.Total > 0)
            {
                // Example: with 100.00 due and 100.00 listed, the entry is ignored; with 60.00
                // listed and border on, typing 50.00 is refused.
                if (this.paidsPaids.Total == 0 || this.paidsPaids.Total < this.paidsPaids.Header)
                {
                    if (!PaidHeader(this.paidPaids.Total, this.paidHeader))
                    {
                        Message.Show(this, Strings.List[0], Strings.List[331], null);
                    }
                    else if (this.border && ((this.paidPaids.Total + this.paidsPaids.Total) > this.paidsPaids.Header))
                    {
                        Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[330]);
                    }
                    else
                    {
                        PaymentSubmethod paymentSubmethod = this.subpaidsPaids.PaymentSubmethod;

                        // Instant payments are added only through the dialog opened in
                        // subpaidsPaids_CurrentChanged.
                        if (paymentSubmethod.Id == this.host.User.Point.InstantPaymentPosTransactionId)
                        {
                            Message.Show(this, Strings.List[0], "Instant plaćanje", "Vrstu plaćanja nije moguće ručno dodati");
                            return;
                        }

                        if (paymentSubmethod.LoyaltyConditioned && !this.registeredLoyalty)
                        {
                            Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517]);
                            return;
                        }
                        if (paymentSubmethod != null)
                        {
                            switch (this.Ptr)
                            {
                                case 0:
                                    this.Cash(paymentSubmethod);
                                    break;

                                case 1:
                                    this.Card(paymentSubmethod);
                                    break;

                                case 2:
                                    this.Cheque(paymentSubmethod);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds button states after the list changes or its selection moves. In browsing mode a
        /// selected payment allows only delete, unless it is flagged. With no selection, or outside
        /// browsing, OK follows paidsPaids.Ok and the entry controls are enabled only while OK is
        /// not. Finally, OK runs automatically when the auto-finish setting and both auto-close
        /// flags allow it and the list is covered.
        /// </summary>
        private void paidsPaids_CurrentChanged(object sender, EventArgs e)
        {
            // SCO forms leave their states untouched.
            if (DALISCO)
            {
                return;
            }
            // The entry's Diff is refreshed and the keypad cleared on every change of the list.
            this.paidPaids.Diff = this.paidsPaids.Diff;
            this.digitsPaids.OnReset();
            if (this.paidsPaids.Enabled)
            {
                if (this.paidsPaids.Current == -1)
                {
                    this.buttonDelete.Enabled = false;
                    this.buttonEnd.Enabled = true;
                    this.buttonOk.Enabled = this.paidsPaids.Ok;
                    // Input is open only while the list is not yet covered; card and cheque also
                    // need the allowed state saved in their Tags.
                    this.subpaidsPaids.Enabled = (this.pushCash.Enabled = (this.digitsPaids.Enabled = !this.buttonOk.Enabled));
                    this.pushCheque.Enabled = ((bool)this.pushCheque.Tag && !this.buttonOk.Enabled);
                    this.pushCard.Enabled = ((bool)this.pushCard.Tag && !this.buttonOk.Enabled);
                    // With nothing selected, browsing is switched off.
                    this.pushList.Pushed = (this.pushList.Enabled = false);
                }
                else
                {
                    if (null != this.host.User.Point.Sector.EftPayment)
                    {
                        if (this.paidsPaids.List[this.paidsPaids.Current].Id == this.host.User.Point.Sector.EftPayment.Id || this.IsEftPaymentType(this.paidsPaids.List[this.paidsPaids.Current].Id))
                        {
                            // EFT payments show the delete button with a different Ptr (0x28
                            // instead of 0x5d).
                            this.buttonDelete.Ptr = 0x28;
                        }
                        else
                        {
                            this.buttonDelete.Ptr = 0x5d;
                        }
                    }
                    else
                    {
                        this.buttonDelete.Ptr = 0x5d;
                    }
                    // Flag bit 1 (earlier EFT payments) disables delete.
                    this.buttonDelete.Enabled = ((this.paidsPaids.List[this.paidsPaids.Current].Flags & 1) != 1);
                    this.subpaidsPaids.Enabled = (this.pushCash.Enabled = (this.pushCard.Enabled = (this.buttonOk.Enabled = (this.buttonEnd.Enabled = (this.pushCheque.Enabled = (this.digitsPaids.Enabled = false))))));
                }
            }
            else
            {
                this.buttonDelete.Enabled = false;
                this.buttonDelete.Ptr = 0x5d;
                this.buttonEnd.Enabled = true;
                this.buttonOk.Enabled = this.paidsPaids.Ok;
                this.subpaidsPaids.Enabled = (this.pushCash.Enabled = (this.digitsPaids.Enabled = !this.buttonOk.Enabled));
                this.pushCheque.Enabled = ((bool)this.pushCheque.Tag && !this.buttonOk.Enabled);
                this.pushCard.Enabled = ((bool)this.pushCard.Tag && !this.buttonOk.Enabled);
                // The list button is enabled only when a payment is current.
                this.pushList.Enabled = this.paidsPaids.Current != -1;
            }
            // EftPayment clears AutoCloseOnEftPaymentAllowed around its dialog, so this does not
            // fire while a terminal result is being added.
            if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.FinishReceiptFromPaymentCollectionAuto) && this.paidsPaids.Ok && this.AutoCloseAllowed && this.AutoCloseOnEftPaymentAllowed)
            {
                this.buttonOk_Clicked(sender, e);
            }
        }

        /// <summary>
        /// Card mode. With a terminal and an EFT payment configured, the button is unpressed and
        /// the terminal dialog runs instead; otherwise the form switches to manual card entry (Ptr
        /// 1) and lists the card submethods.
        /// </summary>
        private void pushCard_PushChanged(object sender, EventArgs e)
        {
            if (this.pushCard.Pushed)
            {
                if (this.posTerminal != null && this.host.User.Point.Sector.EftPayment != null)
                {
                    pushCard.Pushed = false;
                    EftPayment();
                    digitsPaids.OnReset();
                    return;
                }
                else
                {
                    this.Ptr = 1;
                    this.pushCheque.Pushed = (this.pushCash.Pushed = false);
                    this.subpaidsPaids.List = this.host.User.Point.Sector.Cards.PaymentSubethods;
                    this.paidPaids.Diff = this.paidsPaids.Diff;
                    this.digitsPaids.OnReset();
                }
            }
        }

        /// <summary>
        /// Cash mode: Ptr 0, the other modes unpressed, the cash submethods listed and the entry
        /// reset.
        /// </summary>
        private void pushCash_PushChanged(object sender, EventArgs e)
        {
            if (this.pushCash.Pushed)
            {
                this.Ptr = 0;
                this.pushCheque.Pushed = (this.pushCard.Pushed = false);
                this.subpaidsPaids.List = this.host.User.Point.Sector.Cashs.PaymentSubethods;
                this.paidPaids.Diff = this.paidsPaids.Diff;
                this.digitsPaids.OnReset();
            }
        }

        /// <summary>
        /// Cheque mode: Ptr 2, with the cheque submethods listed.
        /// </summary>
        private void pushCheque_PushChanged(object sender, EventArgs e)
        {
            if (this.pushCheque.Pushed)
            {
                this.Ptr = 2;
                this.pushCash.Pushed = (this.pushCard.Pushed = false);
                this.subpaidsPaids.List = this.host.User.Point.Sector.Cheques.PaymentSubethods;
                this.paidPaids.Diff = this.paidsPaids.Diff;
                this.digitsPaids.OnReset();
            }
        }

        /// <summary>
        /// Double-clicking the selected instant-payment submethod opens its dialog again for the
        /// same selection.
        /// </summary>
        private void subpaidsPaids_DoubleClick(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            if (this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.InstantPaymentPosTransactionId)
            {
                subpaidsPaids_CurrentChanged(sender, e);
            }
        }

        /// <summary>
        /// Handles a new submethod selection. The instant-payment submethod opens the
        /// InstantPayment dialog for the outstanding amount and adds its payment on OK. Scan mode
        /// is then switched on or off according to NotSilentScan.
        /// </summary>
        private void subpaidsPaids_CurrentChanged(object sender, EventArgs e)
        {
            this.paidPaids.Diff = this.paidsPaids.Diff;

            try
            {
                if (this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.InstantPaymentPosTransactionId)
                {
                    // Without a terminal ID this returns early, before the scan-mode switch below.
                    if (this.host.User.Point.EftTerminalTID == string.Empty)
                    {
                        MessageAlert.Show(this, "OPCIJA NIJE DOSTUPNA" + Environment.NewLine + Environment.NewLine + "TID za instant plaćanje nije definisan." + Environment.NewLine + Environment.NewLine + "/podatak će biti preuzet sa terminala platnih kartica" + Environment.NewLine + "prilikom sledeće uspešne transakcije/");
                        return;
                    }
                    if (Logger.Log.IsInfoEnabled)
                    {
                        Logger.Log.InfoFormat("#IPS# enter form InstantPayment ....");
                    }

                    // The dialog is kept in buffer while open, so scanner input reaches it.
                    InstantPayment frm = new InstantPayment(this.host, this.paidsPaids.Header - this.paidsPaids.Total, this, this.registeredLoyalty, this.printer);
                    this.buffer = frm;
                    frm.ShowDialog();
                    this.buffer = null;
                    
                    if (Logger.Log.IsInfoEnabled)
                    {
                        Logger.Log.InfoFormat("#IPS# leave form InstantPayment ....");
                    }

                    if (frm.DialogResult == DialogResult.OK)
                    {
                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("#IPS# InstantPayment DialogResult.OK....adding payment");
                        }
                        Payment payment = frm.GetInstantPayment;

                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("#IPS# InstantPayment ...payment added id:{0}, name:{1}", payment.Id, payment.Name);
                        }

                        this.paidsPaids.Add(payment);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the instant payment are shown and logged, and the scan-mode switch
                // below still runs.
                MessageAlert.Show(this, "GREšKA PRILIKOM OBRADE PODATAKA TRANSAKCIJE - INSTANT PLAćANJE" + ex.Message);
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("#IPS_ERROR# GREšKA PRILIKOM OBRADE PODATAKA TRANSAKCIJE - INSTANT PLAćANJE" + ex.Message);
                }
            }


            // Non-scanning submethods set silent to null, hide the loading picture and let the
            // keypad feed the entry. Scanning submethods set silent to empty, show the picture and
            // detach the keypad, so digits collect in silent.
            if (this.NotSilentScan())
            {
                this.silent = null;
                this.pictureLoading.Visible = false;
                this.digitsPaids.Owner = this.paidPaids;
                return;
            }
            this.silent = string.Empty;
            this.pictureLoading.Visible = true;
            this.digitsPaids.Owner = null;
        }

        /// <summary>
        /// True when nothing is selected, or when the submethod is none of the voucher,
        /// internal-card and online ids (0x79, 0xc9 and 0x12d are 121, 201 and 301) that expect a
        /// scanned code.
        /// </summary>
        private bool NotSilentScan()
        {
            if (this.subpaidsPaids.Current == -1)
            {
                return true;
            }
            int id = this.subpaidsPaids.List[this.subpaidsPaids.Current].Id;
            if (id != 0x79 && id != this.host.User.Point.ExternalVoucherPosTransactionId && id != this.host.User.Point.InternalVoucherPosTransactionId && 
                id != this.host.User.Point.ExternalOnLineVoucherPosTransactionId && id != this.host.User.Point.GiftVaucerOnLinePosTransakcija &&
                id != 0xc9 && id != 0x12d && id != this.host.User.Point.InternalCardPosTransactionId)
            {

                return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Arrow keys move the payment list's selection in browsing mode and the submethod list's
        /// selection otherwise.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            if (this.paidsPaids.Enabled)
            {
                this.paidsPaids.OnArrow(keys);
            }
            else
            {
                this.subpaidsPaids.OnArrow(keys);
            }
            return true;
        }

        /// <summary>
        /// Scanner input. While a child dialog is held in buffer, it receives the input. Otherwise,
        /// in scan mode and outside browsing, the whole buffer replaces silent and is interpreted
        /// at once. Exceptions are swallowed.
        /// </summary>
        public override void OnBuffer(string buffer)
        {
            try
            {
                if (null == this.buffer)
                {
                    if (!this.pushList.Pushed && (null != this.silent))
                    {
                        this.silent = buffer;
                        this.Silent();
                    }
                }
                else
                {
                    this.buffer.OnBuffer(buffer);
                }
            }
            catch { }
        }

        protected override bool OnDecimal()
        {
            // The decimal point reaches the keypad only in entry mode.
            if (!this.pushList.Pushed && (null == this.silent))
            {
                this.digitsPaids.OnDecimal();
            }
            return true;
        }

        /// <summary>
        /// Delete key: in browsing mode it deletes the selected payment when delete is enabled;
        /// otherwise it deletes a keypad character. It is ignored in scan mode.
        /// </summary>
        protected override bool OnDelete()
        {
            if (!this.pushList.Pushed && (null == this.silent))
            {
                if (this.paidsPaids.Enabled)
                {
                    if (this.buttonDelete.Enabled)
                    {
                        this.buttonDelete_Clicked(null, null);
                    }
                }
                else
                {
                    this.digitsPaids.OnDelete();
                }
            }
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (!this.pushList.Pushed)
            {
                if (this.silent == null)
                {
                    this.digitsPaids.OnDigit(digit);
                }
                else if (this.silent.Length < 0x1c || AllowLettersAndcharacters())
                {
                    // In scan mode digits accumulate up to 28 characters (0x1c), except for the
                    // internal-card submethod, which has no cap.
                    this.silent = this.silent + digit;
                }
            }
            return true;
        }



        // Interna kartica
        private bool AllowLettersAndcharacters() 
        {
            // Only the internal-card submethod accepts letters and special characters.
            if (this.subpaidsPaids.PaymentSubmethod.Id == this.host.User.Point.InternalCardPosTransactionId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Letters are accepted only for the internal-card submethod: into the keypad in entry
        /// mode, or into silent in scan mode.
        /// </summary>
        protected override bool OnLetter(char letter)
        {
            if (!this.pushList.Pushed && AllowLettersAndcharacters())
            {
                if (this.silent == null)
                {
                    this.digitsPaids.OnLetter(letter);
                }
                else
                {
                    this.silent = this.silent + letter;
                }
            }
            return true;
        }

        /// <summary>
        /// Special characters are appended to silent for the internal-card submethod.
        /// </summary>
        protected override bool OnSpecial(char character)
        {
            if (!this.pushList.Pushed && AllowLettersAndcharacters()) 
            {
                this.silent = this.silent + character;
            }
            return true;
        }

        /// <summary>
        /// Enter confirms the keypad amount in entry mode, or interprets the collected code in scan
        /// mode.
        /// </summary>
        protected override bool OnEnter()
        {
            if (!this.pushList.Pushed)
            {
                if (this.silent == null)
                {
                    this.digitsPaids.OnEnter();
                }
                else
                {
                    this.Silent();
                }
            }
            return true;
        }

        /// <summary>
        /// Escape leaves browsing mode first; otherwise it applies the same guards as
        /// buttonEnd_Clicked and closes. It returns false, reporting the key as unhandled, when
        /// leaving is blocked.
        /// </summary>
        protected override bool OnEscape()
        {
            if (this.pushList.Enabled && this.pushList.Pushed)
            {
                this.pushList.Pushed = false;
            }
            else
            {
                if (!this.exitEnabled)
                {
                    return false;
                }

                if (this.HasInstantPayment())
                {
                    return false;
                }

                if (this.HasBacksPayments())
                {
                    Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", string.Format("U listi postoje instrumenti plaćanja vezana za zamenu robe.", Environment.NewLine));
                    return false;
                }

                Errors err = this.validator.Validate(this.result);
                if (null != err)
                {
                    MessageAlert.Show(this, err.Message);
                    return false;
                }

                if (this.iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.NoExitOnPaymentsCollectionFilled || this.iGeneratePaymentsUserInterface.GeneratePaymentsUserInterfaceType == GenerateUserInterfaceType.TaxAndNoExitOnPaymentsCollectionFilled)
                {
                    if (this.paidsPaids.Total > 0)
                    {
                        Message.Show(this, Strings.List[2], "OPCIJA NIJE DOSTUPNA", "U listi postoje instrumenti plaćanja");
                        return false;
                    }
                }
                if (paidsPaids.Total > 0 && !OnLineVoucherStatusChanger.VoucherStatusRevert(this.paidsPaids.List, this.host))
                {
                    Message.Show(this, Strings.List[0], Strings.List[0x309], Strings.List[0x30a]);
                }
                this.Close();
            }
            return true;
        }

        protected override bool OnMultiply()
        {
            return true;
        }

        /// <summary>
        /// Operator keys: X, C and V press the cash, card and cheque modes when enabled and not yet
        /// pressed; Y runs OK; L toggles browsing; D deletes. Every key is reported as handled.
        /// </summary>
        protected override bool OnOperator(Keys keys)
        {
            switch (keys)
            {
                case Keys.X:
                    if (this.pushCash.Enabled && !this.pushCash.Pushed)
                    {
                        this.pushCash.Pushed = true;
                        return true;
                    }
                    return true;

                case Keys.Y:
                    if (this.buttonOk.Enabled)
                    {
                        this.buttonOk_Clicked(null, null);
                    }
                    return true;

                case Keys.L:
                    if (this.pushList.Enabled)
                    {
                        this.pushList.Pushed = !this.pushList.Pushed;
                    }
                    return true;

                case Keys.D:
                    if (this.buttonDelete.Enabled)
                    {
                        this.buttonDelete_Clicked(null, null);
                    }
                    return true;

                case Keys.C:
                    if (this.pushCard.Enabled && !this.pushCard.Pushed)
                    {
                        this.pushCard.Pushed = true;
                        return true;
                    }
                    return true;

                case Keys.V:
                    if (this.pushCheque.Enabled && !this.pushCheque.Pushed)
                    {
                        this.pushCheque.Pushed = true;
                    }
                    return true;
            }
            return true;
        }

        protected override bool OnTab()
        {
            return true;
        }

        public override bool BufferPushOnOwnedForm
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Null until OK or a card SCO constructor stores the list.
        /// </summary>
        public PaymentCollection Result
        {
            get
            {
                return this.result;
            }
        }


        /// <summary>
        /// The returned-goods data given to the main constructor, returned as stored.
        /// </summary>
        public SetBacksReturnedGoods ReturnedGoods
        {
            get
            {
                return this.backsReturnedGoods;
            }
        }

        /// <summary>
        /// Delegate with the same signature as CardSCO and CardSCOManual.
        /// </summary>
        public delegate string AsyncMethodCallerEft(decimal total, out string message);
    }
}
