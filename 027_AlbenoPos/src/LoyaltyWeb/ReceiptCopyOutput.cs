/*
 * Decides where the copy of a cash-account receipt goes and keeps the on/off state of the
 * cash-account flag. For online fiscalization it also holds the validated buyer parameter. The
 * output type is fixed by the constructor. Each SetFlagCashAccount call toggles the flag, then
 * builds the buyer identification through a helper: one that is passed in, or one chosen through
 * dialogs for a retiree card or another buyer ID. A failure at any step returns the flag to None
 * and clears the parameter.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.LoyaltyWeb
{
    class ReceiptCopyOutput
    {
        private readonly ReceiptCopyOutputType type;
        private ReceiptFiscalParameter fiscalParameter = null;
        private FlagCashAccountType flagCashAccount;
        /// <summary>
        /// Starts as the null card object. Only the fiscalization-service path replaces it with one
        /// from the factory.
        /// </summary>
        private ISeniorCard seniorCard = new SeniorCardNull();

        /// <summary>
        /// With no host or configuration, the output is always the laser printer, and the senior
        /// card stays the null object.
        /// </summary>
        internal ReceiptCopyOutput()
        {
            type = ReceiptCopyOutputType.LaserPrinter;
        }

        internal ReceiptCopyOutput(Host host, IPosConfiguration posConfiguration)
        {
            // A serial thermal printer configuration takes priority over the static item and
            // selects the fiscalization service.
            if (posConfiguration.Printer is IThermalPrinterSerialConfiguration)
            {
                seniorCard = new SeniorCardFactory().Create(host);
                type = ReceiptCopyOutputType.FiscalizationService;
                return;
            }

            // The print model static item is checked next: 1 selects the fiscal printer, 2 selects
            // both outputs, and any other value selects the laser printer.
            if (host.User.Point.StaticItems.GetInteger(StaticItemType.CashAccountPrintModel) == 1)
            {
                type = ReceiptCopyOutputType.FiscalPrinter; 
                return;
            }

            if (host.User.Point.StaticItems.GetInteger(StaticItemType.CashAccountPrintModel) == 2)
            {
                type = ReceiptCopyOutputType.Both;
                return;
            }
            type = ReceiptCopyOutputType.LaserPrinter;
        }

        

        internal FlagCashAccountType FlagCashAccount
        {
            get { return flagCashAccount; }
        }

        /// <summary>
        /// Reports None while the flag is off, so callers see the configured type only while a cash
        /// account is active. ReceiptOutputConfiguration returns the type regardless of the flag.
        /// </summary>
        internal ReceiptCopyOutputType ReceiptOutputType
        {
            get
            {
                if (FlagCashAccount != FlagCashAccountType.None)
                {
                    return this.type;
                }
                return ReceiptCopyOutputType.None;
            }
        }

        internal ReceiptCopyOutputType ReceiptOutputConfiguration
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Does the same as the overload below, but never opens dialogs. Without a helper in online
        /// mode it returns with the flag on and no parameter. The owner argument is not used.
        /// </summary>
        internal void SetFlagCashAccount(Master owner, IReceiptFiscalStringHelper receiptHelperExternal)
        {
                this.FlagCashAccountManage(receiptHelperExternal);
                this.fiscalParameter = null;

                if (FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
                {
                    IReceiptFiscalStringHelper receiptHelper = receiptHelperExternal;
                    if (receiptHelper == null)
                    {
                        return;
                    }
                    fiscalParameter = new ReceiptFiscalParameter(receiptHelper);
                    Errors help = fiscalParameter.ValidateComponents();
                    if (help != null)
                    {
                        this.flagCashAccount = FlagCashAccountType.None;
                        this.fiscalParameter = null;
                        return;
                    }
                    // After validation passes, the parameter is rebuilt from the wrapped buyer ID
                    // alone through the clean helper. The result of the second validation is not
                    // checked.
                    fiscalParameter = new ReceiptFiscalParameter(new ReceiptFiscalParameterClean(fiscalParameter.BuyerIdWrapped));
                    fiscalParameter.ValidateComponents();
                }
        }

        /// <summary>
        /// Without a helper, online mode prompts the user through OnReceiptFiscalStringHelper. That
        /// method may itself reset the flag and return null, and in that case this method simply
        /// returns.
        /// </summary>
        internal void SetFlagCashAccount(Master owner, Host host, IReceiptFiscalStringHelper receiptHelperExternal)
        {
            this.FlagCashAccountManage(receiptHelperExternal);
            this.fiscalParameter = null;

            if (FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
            {
                IReceiptFiscalStringHelper receiptHelper = receiptHelperExternal ?? OnReceiptFiscalStringHelper(owner, host);
                if (receiptHelper == null)
                {
                    return;
                }
                fiscalParameter = new ReceiptFiscalParameter(receiptHelper);
                Errors help = fiscalParameter.ValidateComponents();
                // Validation errors switch the cash account off entirely instead of keeping a
                // partly valid parameter.
                if (help != null)
                {
                    this.flagCashAccount = FlagCashAccountType.None;
                    this.fiscalParameter = null;
                    return;
                }
                fiscalParameter = new ReceiptFiscalParameter(new ReceiptFiscalParameterClean(fiscalParameter.BuyerIdWrapped));
                fiscalParameter.ValidateComponents();
            }
        }

        /// <summary>
        /// Acts as a toggle. A set flag is cleared, and a cleared flag is set to online
        /// fiscalization for the service output or to printer output otherwise. When a helper is
        /// passed in and the flag is already set, the flag is kept, so a call that supplies its own
        /// helper never switches it off.
        /// </summary>
        private void FlagCashAccountManage(IReceiptFiscalStringHelper receiptHelperExternal)
        {
            if (receiptHelperExternal != null && flagCashAccount != FlagCashAccountType.None)
            {
                return;
            }

            if (this.flagCashAccount != FlagCashAccountType.None)
            {
                this.flagCashAccount = FlagCashAccountType.None;
                return;
            }
            // Online fiscalization applies only to the fiscalization-service output; every other
            // type is printed on the printer.
            this.flagCashAccount = this.type == ReceiptCopyOutputType.FiscalizationService ? FlagCashAccountType.OnLineFiscalization : FlagCashAccountType.PrintToPrinter; 
        }

        /// <summary>
        /// Shows a three-way choice. The special button cancels, Ok asks for a retiree card number,
        /// and the remaining result goes to the buyer-ID choice in CashAccountBuyersIdFactory. A
        /// null return always comes with the flag and parameter reset.
        /// </summary>
        private IReceiptFiscalStringHelper OnReceiptFiscalStringHelper(Master owner, Host host)
        {
            IReceiptFiscalStringHelper stringHelper;
            var permit = new Albeno.Pos.UI.Forms.Permit("Izaberite opciju", String.Empty, true);
            permit.EnableSpecial(632);
            permit.CustomButtonText(579, 947);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);
            ThreeStateResultType result = permit.Result;
            if (result == ThreeStateResultType.Special)
            {
                MessageAlert.Show(owner, "Odustali ste od opcije.");
                this.flagCashAccount = FlagCashAccountType.None;
                this.fiscalParameter = null;
                return null;
            }

            if (result == ThreeStateResultType.Ok)
            {
                var td = new TextDialog("Broj penzionerske kartice", "Broj kartice");
                td.Keyboard = KeyboardType.Alphanumeric;
                // The card number must be 1 to 20 characters and must also pass the retiree card
                // validator before the dialog accepts it.
                td.SetInputLengthRange(1, 20);
                td.Validator = new RetireeCardTextValidator();
                td.ValidationFailureMessage = new ValidationFailureMessage();
                td.ValidationFailureMessage.Header = "Broj penzionerske kartice - kontrola";
                td.ValidationFailureMessage.Message = "Neodgovarajuća struktura skeniranog broja (koda) penzionerske kartice";
                // The dialog is placed in the owner's buffer only while it is shown, and the owner
                // is put back afterwards.
                owner.Buffer = td;
                td.ShowDialog(owner);
                owner.Buffer = owner;

                var help = String.Empty;
                if (td.DialogResult == DialogResult.OK)
                {
                    help = td.DialogText;
                }
            
                // A cancelled dialog leaves help empty, so it is handled the same way as an empty
                // entry.
                if (String.IsNullOrEmpty(help))
                {
                    this.flagCashAccount = FlagCashAccountType.None;
                    this.fiscalParameter = null;
                    MessageAlert.Show(owner, "Niste uneli broj penzionerske kartice.");
                    return null;
                }
                // A non-null result means the card check failed.
                var errors = seniorCard.GetStatus(help);
                if (errors != null)
                {
                    bool fail = true;
                    bool showMessage = true;
                    // Only the online-with-offline-fallback model lets the user go on past a
                    // failed check. Declining fails without a second message, because Permit has
                    // already shown the error text. Every other model fails and shows the error.
                    if (seniorCard.Model == SeniorCardModel.OnLineAllowOffLine) 
                    {
                        if (!Permit.Show(owner, errors.Message, "Da li želite da nastavite\nbez provere?"))
                        {
                            fail = true;
                            showMessage = false;
                        } else {
                            fail = false;
                        }
                    }
                    if (fail)
                    {
                        this.flagCashAccount = FlagCashAccountType.None;
                        this.fiscalParameter = null;
                        if (showMessage)
                        {
                            MessageAlert.Show(owner, errors.Message);
                        }

                        return null;
                    }
                }
                // Builds "type:number", where the type is the integer value of the retiree-card
                // enum member and the number is the entered text, for example "<value>:12345".
                var bw = string.Format("{0}:{1}", (int)PredefinedListBuyerIdType.BROJ_PENZIONERSKE_KARTICE, help);
                stringHelper = new ReceiptFiscalParameterClean(bw);
            } else {
                stringHelper = CashAccountBuyersIdFactory.CreateStringHelper(owner, host);
            }
            return stringHelper;
        }

        /// <summary>
        /// Turns the cash account off and drops any buyer parameter, whatever the current state is.
        /// </summary>
        internal void ResetFlagCashAccount()
        {
            this.flagCashAccount = FlagCashAccountType.None;
            this.fiscalParameter = null;
        }

        internal ReceiptFiscalParameter FiscalParameter
        { get { return fiscalParameter; } }
    }
}
