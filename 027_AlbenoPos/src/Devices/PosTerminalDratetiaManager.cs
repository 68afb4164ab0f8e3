/*
 * Runs the card terminal service menu chosen by the user. It can void the last transaction, show
 * the terminal state or confirm a pending transaction. Any other choice prints a copy of the last
 * transaction slip. Before branching, the last POS transaction log is read from the database into
 * a PosTransactionParameters object, which only the void branch uses. The void path checks rights,
 * confirms or asks for the transaction number and amount, records the authorization, calls the
 * terminal, prints the result and passes a transaction record to the host.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Message = Albeno.Pos.UI.Forms.Message;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class PosTerminalDratetiaManager : IPosTerminalManager
    {
        IPosTerminal posTerminal;
        IFiscal fiscal;
        Albeno.Pos.Hosts.Host host;
        /// <summary>
        /// Paper width used for the copy slip. The constructor's cast to FiscalBase, and the one in
        /// the void branch, require the fiscal device to derive from FiscalBase, otherwise they
        /// throw InvalidCastException.
        /// </summary>
        int width;

        internal PosTerminalDratetiaManager(IPosTerminal posTerminal, IFiscal fiscal, Albeno.Pos.Hosts.Host host)
        {
            this.posTerminal = posTerminal;
            this.fiscal = fiscal;
            this.host = host;
            this.width = ((FiscalBase)fiscal).PaperWidth;
        }

        public void Manager(IWin32Window owner)
        {
            PosTransactionChoise choise = new PosTransactionChoise(posTerminal);
            PosTerminalButtonChoiceType type = choise.Choice(owner);

            // None ends the method before any database read or terminal call.
            if (type == PosTerminalButtonChoiceType.None)
            {
                return;
            }

            #region Help math for Trasaction_ID
            // Retrieve fills parameters in place from the log at host.ConnectionString. This runs
            // for every choice, and parameters.Ok is checked before the logged values are used.
            PosTransactionParameters parameters = new PosTransactionParameters();

            ILogRetriever posRetrieve = new PosTransactionLogRetrieve(host.ConnectionString, parameters);
            posRetrieve.Retrieve();
            
            #endregion
            
            #region Void Last
            if (type == PosTerminalButtonChoiceType.VoidLast)
            {
                #region Cheching if authorization transaction is already certorned.
                // A logged last transaction with TransactionId 10 counts as already voided, so the
                // void is refused before any rights check.
                if (parameters.Ok && parameters.TransactionId == 10)
                {
                    Logger.Log.Info("PosTerminalManager.Manager type == PosTerminalButtonChoiceType.VoidLast. parameters.TransactionId = 10. Transaction is already void.");
                    MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije. (TRANSAKCIJA VEĆ STORNIRANA)");
                    return;
                }
                #endregion

                #region Security
                // fk_Kasir holds the id of whoever authorizes the void. It stays 0 when the user's
                // rights have no entry for this right, so such users are refused without seeing
                // the rights dialog.
                int fk_Kasir = 0;

                if (host.User.Rights.Contains(Rights.RightPosTransactionVoidLast))
                {
                    if ((bool)host.User.Rights[Rights.RightPosTransactionVoidLast])
                    {
                        fk_Kasir = host.User.Ptr;
                    }
                    else
                    {
                        // The right exists but is off. The Rights dialog asks for another
                        // authorizing user, and its Result becomes fk_Kasir; zero or less is
                        // treated as denial below.
                        Rights rightsDialog = new Rights(host, Rights.RightPosTransactionVoidLast, "Storniranje poslednje POS transakcije?");
                        rightsDialog.ShowDialog(owner);
                        fk_Kasir = rightsDialog.Result;
                    }
                }
                if (fk_Kasir <= 0)
                {
                    Logger.Log.Info("PosTerminalManager.Manager type == PosTerminalButtonChoiceType.VoidLast. fk_Kasir <= 0");
                    MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije");
                    return;
                }
                #endregion

                string authorizationCode = string.Empty;
                string transactionNumber = string.Empty;

                // When the log was read, the cashier confirms the logged card, number, amount and
                // time. Declining, or a log that could not be read, leads to manual entry.
                bool permit = false;

                if (parameters.Ok)
                {
                    permit = Permit.Show(owner, string.Format("PROVERITE PODATKE I POTVRDITE{2}Kartica:{0}-{1}", parameters.CardType, parameters.CardNumber, Environment.NewLine), string.Format("Broj transakcije: {0}{3}Iznos: {1}{3}Vreme transakcije: {2}", parameters.TransactionNumber, parameters.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), parameters.DatumVreme.ToString("dd.MM.yyyy HH:mm:ss"), Environment.NewLine));
                }

                if (permit)
                {
                    authorizationCode = parameters.AuthorizationCode;
                    transactionNumber = parameters.TransactionNumber;

                    // Both logged values must be present. If either is empty, the void is
                    // cancelled instead of falling back to manual entry.
                    if (string.IsNullOrEmpty(authorizationCode))
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije. (Broj odobrenja prazno)");
                        return;
                    }
                    if (string.IsNullOrEmpty(transactionNumber))
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije. (Br. transakcije prazno)");
                        return;
                    }
                }
                else
                {
                    #region Remote dialog Transaction ID and Amount
                    // On manual entry authorizationCode stays empty, and only the transaction
                    // number (1 to 25 characters) and the amount are collected; an empty number
                    // cancels.
                    TextDialog dialog = new TextDialog("Unesite podatak: Broj transakcije", "Storno poslednje transakcije - RUČNI UNOS PARAMETARA");
                    dialog.SetInputLengthRange(1, 25);
                    dialog.ShowKeyboard = true;
                    dialog.ShowDialog(owner);

                    transactionNumber = dialog.DialogText;
                    if (string.IsNullOrEmpty(transactionNumber))
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije.");
                        return;
                    }

                    dialog = new TextDialog("Unesite tačan iznos transakcije", "Storno poslednje transakcije - RUČNI UNOS PARAMETARA");
                    // The longest accepted input is the digit count of long.MaxValue, which is 19
                    // characters.
                    dialog.SetInputLengthRange(1, long.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
                    dialog.UseDecimalNumber = true;
                    dialog.Keyboard = Albeno.Pos.UI.KeyboardType.Numeric;
                    dialog.ShowKeyboard = true;
                    dialog.ShowDialog(owner);

                    string amountStr = dialog.DialogText;

                    // Text that does not parse in the local number format becomes 0. The check
                    // below then rejects it along with zero and negative amounts.
                    try
                    {
                        parameters.Amount = Convert.ToDecimal(amountStr, Albeno.Pos.Formats.Digits.Local);
                    }
                    catch
                    {
                        parameters.Amount = 0;
                    }
                    if (parameters.Amount <= 0)
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije.");
                        return;
                    }
                    #endregion
                }

                // This last confirmation shows the number and amount that will be sent, whichever
                // path supplied them.
                if (!Permit.Show(owner, "DA LI STE SIGURNI DA ŽELITE DA STORNIRATE TRANSAKCIJU?", string.Format("Broj transakcije: {0}{2}Iznos: {1}", transactionNumber, parameters.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Environment.NewLine)))
                {
                    return;
                }

                #region Loging Void Last transaction authorization
                // The authorization is recorded before the terminal is contacted. If recording
                // fails, the void stops without any terminal call.
                Errors err = host.InsertAutorizacijaKasir(host.User.Session.Id, fk_Kasir, AutorizacijaKasirType.PosTransctionLastVoid, string.Format("Broj transakcije/iznos: {0}/{1}", transactionNumber, parameters.Amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)), host.ConnectionString);
                if (err != null)
                {
                    MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije" + Environment.NewLine + "Greška prilikom logovanja autorizacije: " + err.Message);
                    return;
                }
                #endregion

                Wait wait = Wait.Show(Albeno.Pos.UI.Strings.List[486]);

                decimal amount = 0;
                try
                {
                    // The transaction number is passed both as text and converted to an int.
                    AuthorizationReponse response = PosTerminalVoidLastManager.VoidLast(posTerminal, authorizationCode, transactionNumber, Albeno.Pos.SCO.Converter.Convert2Int(transactionNumber), parameters.Amount);

                    // A null response makes reading Amount1 throw. The catch turns that into
                    // amount 0, so the slip below can still be built.
                    try
                    {
                        amount = response.Amount1;
                    }
                    catch
                    {
                        amount = 0;
                    }

                    // Success needs a non-null response whose transaction flag RejectTransaction
                    // does not mark as rejected.
                    bool success = response != null && !Albeno.Pos.UI.Forms.EftPaymentProtocolExceptionMessageParser.RejectTransaction(response.TransactionFlag);

                    // The slip is printed before success is checked, so a rejected void still
                    // produces a printout, with the amount formatted to two decimals.
                    INonFiscalPrintManager printer = new NonFiscalPrintFactory().Create(host, response, Albeno.Pos.UI.Forms.EftTransactionType.VoidLast, amount.ToString("0.00", Albeno.Pos.Formats.Digits.Local), 0, ((FiscalBase)fiscal).PaperWidth, posTerminal);

                    IPosTerminalNonFiscalPrintManager printerRectangle = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, owner, fiscal, "Plaćanje karticom - storno");
                    printerRectangle.Print(printer, 2);

                    // On failure nothing is passed to the host; the wait window is closed and the
                    // user is told the void failed.
                    if (!success)
                    {
                        wait.Hide();
                        wait.Close();

                        Message.Show(owner, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[486], "Storniranje transakcije neuspešno.");
                        return;
                    }

                    // The helper pulls card and payment details out of the response. The record is
                    // built as a Sale, then relabelled with Id VoidLast and the name voidPrevious
                    // before the host receives it.
                    if (response != null)
                    {
                        Albeno.Pos.UI.Forms.EftPaymentHelper helper = new Albeno.Pos.UI.Forms.EftPaymentHelper(host);
                        helper.GetPayment(response);
                        Albeno.Pos.UI.Forms.EftTransactionDataReceived data = new Albeno.Pos.UI.Forms.EftTransactionDataReceived(
                            Albeno.Pos.UI.Forms.EftTransactionType.Sale, amount, helper.GetPaymentType,
                            helper.CardType, helper.CardNumber,
                            true, helper.TransactionNumber, helper.AuthorizationCode, 0, "voidPrevious", helper.TransactionIdentifier, response);

                        data.Id = EftTransactionType.VoidLast;
                        data.Name = "voidPrevious";
                        host.SetEftTransactionDataReceived(data, null, 0);
                    }

                }
                catch (PosTerminalTransactionRejectedException)
                {
                    // This handler comes before the PosTerminalException handler, which C#
                    // requires if this type derives from it. The host still receives a VoidLast
                    // record with empty card fields and the value 2, where the next handler uses
                    // 3.
                    wait.Hide();

                    host.SetEftTransactionDataReceived(new Albeno.Pos.UI.Forms.EftTransactionDataReceived(
                        Albeno.Pos.UI.Forms.EftTransactionType.VoidLast, amount, PaymentType.Card, "", "",
                        true, "", "", 2, "voidPrevious", string.Empty, null), null, 0);

                    Message.Show(owner, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[486], "Storniranje transakcije prekinuto.");
                    return;
                }
                catch (PosTerminalException)
                {
                    // Any other terminal exception is passed to the host in the same way,
                    // differing only in the value 3.
                    wait.Hide();

                    host.SetEftTransactionDataReceived(new Albeno.Pos.UI.Forms.EftTransactionDataReceived(
                        Albeno.Pos.UI.Forms.EftTransactionType.VoidLast, amount, PaymentType.Card, "", "",
                        true, "", "", 3, "voidPrevious", string.Empty, null), null, 0);

                    Message.Show(owner, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[486], "Storniranje transakcije prekinuto.");
                    return;
                }

                // Only a successful void reaches this point.
                wait.Close();
                return;
            }
            #endregion

            #region check state
            // Check state only reports: it shows the terminal's error code and message, or a ready
            // message.
            if (type == PosTerminalButtonChoiceType.CheckState)
            {
                Wait wait = Wait.Show("Obrada u toku, molim sačekajte...");
                // Both state branches cast the terminal to IPosTerminalTransaction, so a terminal
                // without that interface throws InvalidCastException here.
                PosTerminalCheckStateResponse checkStateReponse = ((IPosTerminalTransaction)posTerminal).CheckState();
                wait.Hide();
                wait.Close();

                if (checkStateReponse.HasErrorOccured)
                {
                    Message.Show(owner, Albeno.Pos.UI.Strings.List[0], string.Format("KOD GREŠKE: {0}", checkStateReponse.ErrorCode), checkStateReponse.ErrorMessage);
                }
                else
                {
                    Message.Show(owner, Albeno.Pos.UI.Strings.List[2], "Status pos terminala...", "Spreman za rad.");
                }
                return;
            }
            #endregion

            #region check state & confirm transaction
            if (type == PosTerminalButtonChoiceType.ConfirmTransaction)
            {
                Wait wait = Wait.Show("Obrada u toku, molim sačekajte...");
                PosTerminalCheckStateResponse checkStateReponse = ((IPosTerminalTransaction)posTerminal).CheckState();
                wait.Hide();
                wait.Close();

                if (checkStateReponse.HasErrorOccured)
                {
                    // Error code 1001 with a positive Tag is answered by confirming the
                    // transaction identified by that Tag, with no message to the user. Every other
                    // error is only displayed.
                    if (checkStateReponse.ErrorCode == 1001 && checkStateReponse.Tag > 0)
                    {
                        ((IPosTerminalTransaction)posTerminal).Confirm(new PosTerminalTransactionParameters(checkStateReponse.Tag));
                    }
                    else
                    {
                        Message.Show(owner, Albeno.Pos.UI.Strings.List[2], "Status pos terminala...", string.Format("[{0}] {1}", checkStateReponse.ErrorCode, checkStateReponse.ErrorMessage));
                    }
                }
                else
                {
                    Message.Show(owner, Albeno.Pos.UI.Strings.List[0], "Nema transakcija koje čekaju potvrdu.", "Status terminala - Spreman za rad");
                }
                return;
            }
            #endregion

            #region copy receipt

            // Every remaining choice prints a copy of the last transaction slip, which
            // LastTransactionData(0) supplies.
            Wait wait2 = Wait.Show("Obrada u toku, molim sačekajte...");
            AuthorizationReponse response2 = posTerminal.LastTransactionData(0);
            wait2.Hide();
            wait2.Close();

            // A missing response or an empty card number means there is nothing to copy.
            if (response2 == null || string.IsNullOrEmpty(response2.CardNumber))
            {
                MessageAlert.Show(owner, "Nema podataka o poslednjoj transakciji, štampa kopije nije moguće.");
                return;
            }

            string relativeTitle = "Plaćanje karticom";

            // The copy uses the paper width cached in the constructor.
            INonFiscalPrintManager nonFiscalPrintManagerCardPayment = new NonFiscalPrintDratetiaSale(response2, 0, width);

            IPosTerminalNonFiscalPrintManager nonFiscalPrintManager2 = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, owner, fiscal, relativeTitle);
            nonFiscalPrintManager2.Print(nonFiscalPrintManagerCardPayment, 2);
            #endregion
        }
    }
}
