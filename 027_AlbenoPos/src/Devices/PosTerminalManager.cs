/*
 * Runs the POS terminal menu: the user picks an action from a button dialog, and the latest logged
 * terminal transaction is read into a PosTransactionParameters object. A void of the last
 * transaction checks the log and the user's rights, then takes the authorization code and
 * transaction number from the log or by hand. It records the cashier authorization, asks the
 * terminal to void, prints the slips and reports the outcome to the host. Any other pick reprints
 * the last transaction by querying the terminal over recent sequence numbers.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Message = Albeno.Pos.UI.Forms.Message;

namespace Albeno.Pos.Devices
{
    class PosTerminalManager : IPosTerminalManager
    {
        private IPosTerminal posTerminal;
        private IFiscal fiscal;
        private Host host;
        /// <summary>
        /// Paper width, read once from the fiscal device and used for reprint slips.
        /// </summary>
        private int width;

        internal PosTerminalManager(IPosTerminal posTerminal, IFiscal fiscal, Host host)
        {
            this.posTerminal = posTerminal;
            this.fiscal = fiscal;
            this.host = host;
            // fiscal must be a FiscalBase, otherwise this cast throws InvalidCastException.
            this.width = ((FiscalBase)fiscal).PaperWidth;
        }
        /// <summary>
        /// See IPosTerminalManager
        /// </summary>
        /// <param name="owner"></param>
        public void Manager(IWin32Window owner)
        {
            PosTransactionChoise manager = new PosTransactionChoise(this.posTerminal);
            PosTerminalButtonChoiceType typeTransaction = manager.Choice(owner);

            // Leaving the choice without a pick (None) leaves the menu without reading the log or talking to the terminal.
            if (typeTransaction == PosTerminalButtonChoiceType.None)
                return;


            AuthorizationReponse authorizationResponse;
            Wait w;

            PosTransactionParameters parameters = new PosTransactionParameters();
            // Retrieve fills parameters in place. Its Errors result is not checked here, so
            // parameters.Ok alone tells whether a logged row was found.
            ILogRetriever ret = new PosTransactionLogRetrieve(host.ConnectionString, parameters);
            ret.Retrieve();

            if (typeTransaction == PosTerminalButtonChoiceType.VoidLast)
            {
                if (parameters.Ok)
                {
                    // The log text treats a logged TransactionId of 10 as an already voided
                    // transaction, and the void stops before any rights check.
                    if (parameters.TransactionId == 10)
                    {
                        Logger.Log.Info("PosTerminalManager.Manager type == PosTerminalButtonChoiceType.VoidLast. parameters.TransactionId = 10. Transaction is already void.");
                        MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije. (TRANSAKCIJA VEĆ STORNIRANA)");
                        return;
                    }
                }

                // ptr stays 0 when the user's rights have no entry for this right at all, and the
                // check below then refuses the void.
                int ptr = 0;

                if (host.User.Rights.Contains(Rights.RightPosTransactionVoidLast))
                {
                    // When the right is granted, the user's own Ptr is used. Otherwise the Rights
                    // dialog runs and its Result decides.
                    if ((bool)host.User.Rights[Rights.RightPosTransactionVoidLast])
                        ptr = host.User.Ptr;
                    else
                    {
                        Rights r = new Rights(host, Rights.RightPosTransactionVoidLast, "Storniranje poslednje POS transakcije?");
                        r.ShowDialog(owner);
                        ptr = r.Result;
                    }
                }

                if (ptr <= 0)
                {
                    Logger.Log.Info("PosTerminalManager.Manager type == PosTerminalButtonChoiceType.VoidLast. fk_Kasir <= 0");
                    MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije");
                    return;
                }

                string authorizationCode = string.Empty, transactionNumberLast3 = string.Empty;

                bool dataFromDb = false;
                // Logged data is offered for confirmation. If the user confirms, the logged code
                // and number are used and an empty one aborts. If the user declines or no row
                // exists, both values are typed in by hand.
                if (parameters.Ok)
                {
                    dataFromDb = Permit.Show(owner, string.Format("PROVERITE PODATKE I POTVRDITE{2}Kartica:{0}-{1}", parameters.CardType, parameters.CardNumber, Environment.NewLine), string.Format("Broj odobrenja: {0}{3}Iznos: {1}{3}Vreme transakcije: {2}", parameters.AuthorizationCode, parameters.Amount.ToString("N2", Formats.Digits.LocalFull), parameters.DatumVreme.ToString("dd.MM.yyyy HH:mm:ss"), Environment.NewLine));
                    if (dataFromDb)
                    {
                        authorizationCode = parameters.AuthorizationCode;
                        transactionNumberLast3 = parameters.TransactionNumber;

                        if (string.IsNullOrEmpty(authorizationCode))
                        {
                            MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije. (Broj odobrenja prazno)");
                            return;
                        }
                        if (string.IsNullOrEmpty(transactionNumberLast3))
                        {
                            MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije. (Br. transakcije prazno)");
                            return;
                        }
                    }
                }

                if (!dataFromDb)
                {

                    TextDialog parent = new TextDialog("Unesite podatak: Broj odobrenja", "Storno poslednje transakcije - RUČNI UNOS PARAMETARA");
                    // Input is limited to 1 to 25 characters, and an empty DialogText aborts the
                    // void.
                    parent.SetInputLengthRange(1, 25);
                    parent.ShowKeyboard = true;
                    parent.ShowDialog(owner);
                    authorizationCode = parent.DialogText;
                    if (string.IsNullOrEmpty(authorizationCode))
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije.");
                        return;
                    }

                    parent = new TextDialog("Unesite poslednje 3 cifre podatka: Br. transakcije", "Storno poslednje transakcije - RUČNI UNOS PARAMETARA");
                    parent.SetInputLengthRange(1, 25);
                    parent.ShowKeyboard = true;
                    parent.ShowDialog(owner);
                    transactionNumberLast3 = parent.DialogText;
                    if (string.IsNullOrEmpty(transactionNumberLast3))
                    {
                        MessageAlert.Show(owner, "Odustali ste od storna poslednje transakcije.");
                        return;
                    }
                }

                if (!Permit.Show(owner, "DA LI STE SIGURNI DA ŽELITE DA STORNIRATE TRANSAKCIJU?", string.Format("Broj odobrenja: {0}", authorizationCode)))
                    return;

                // The cashier authorization is written before the terminal is contacted, so a
                // logging failure sends nothing to the terminal.
                Errors errInsAutorizacijaKasir = host.InsertAutorizacijaKasir(host.User.Session.Id, ptr, AutorizacijaKasirType.PosTransctionLastVoid, string.Format("Broj odobrenja/transakcije: {0}/{1}", authorizationCode, transactionNumberLast3), host.ConnectionString);
                if (errInsAutorizacijaKasir != null)
                {
                    MessageAlert.Show(owner, "Nemate pravo storniranja poslednje POS transakcije" + Environment.NewLine + "Greška prilikom logovanja autorizacije: " + errInsAutorizacijaKasir.Message);
                    return;
                }



                w = Wait.Show(Strings.List[486]);

                decimal toPay = 0;
                try
                {
                    // The transaction number is also converted with Convert2Int to serve as the
                    // invoice number. The authorized amount is the logged Amount plus Amount2, and
                    // it stays 0 when the log had no row.
                    authorizationResponse = PosTerminalVoidLastManager.VoidLast(posTerminal, authorizationCode, transactionNumberLast3, transactionNumberLast3.Convert2Int(), parameters.Amount);
                    try
                    {
                        // Reading Amount1 from a null response throws, and the exception is caught
                        // so that toPay stays 0.
                        toPay = authorizationResponse.Amount1;
                    }
                    catch
                    {
                        toPay = 0;
                    }

                    // Success needs a non-null response whose TransactionFlag the
                    // EftPaymentProtocolExceptionMessageParser does not reject.
                    bool response = authorizationResponse != null && !EftPaymentProtocolExceptionMessageParser.RejectTransaction(authorizationResponse.TransactionFlag);
                    // Slips are printed, with Print called with 2, before success is checked, so a
                    // failed void still produces its printout.
                    INonFiscalPrintManager messPrint = new NonFiscalPrintFactory().Create(host, authorizationResponse, EftTransactionType.VoidLast, toPay.ToString("0.00", Formats.Digits.Local), 0, ((FiscalBase)fiscal).PaperWidth, posTerminal);
                    IPosTerminalNonFiscalPrintManager pm = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, owner, this.fiscal, "Plaćanje karticom - storno");
                    pm.Print(messPrint, 2);
                    // A failed void closes the wait form and returns without reporting any
                    // transaction to the host.
                    if (!response)
                    {
                        w.Hide();
                        w.Close();
                        Message.Show(owner, Strings.List[1], Strings.List[486], "Storniranje transakcije neuspešno.");
                        return;
                    }

                    if (authorizationResponse != null)
                    {
                        EftPaymentHelper payment = new EftPaymentHelper(host);
                        payment.GetPayment(authorizationResponse);

                        // The record is built with the Sale type, then given the VoidLast Id and
                        // the "voidPrevious" name before it is handed to the host.
                        EftTransactionDataReceived EftTransactionDataReceived = new EftTransactionDataReceived(EftTransactionType.Sale,
                            toPay,
                            payment.GetPaymentType,
                            payment.CardType,
                            payment.CardNumber,
                            true,
                            payment.TransactionNumber,
                            payment.AuthorizationCode,
                            0,
                            "voidPrevious",
                            payment.TransactionIdentifier,
                            authorizationResponse);
                        EftTransactionDataReceived.Id = EftTransactionType.VoidLast;
                        EftTransactionDataReceived.Name = "voidPrevious";
                        host.SetEftTransactionDataReceived(EftTransactionDataReceived, null, 0);
                    }

                }
                catch (PosTerminalTransactionRejectedException)
                {
                    // A rejected terminal transaction reports a VoidLast record with 2 in the
                    // argument where the success path passes 0, and the PosTerminalException
                    // handler below passes 3. Other exception types are not caught here.
                    w.Hide();
                    host.SetEftTransactionDataReceived(new EftTransactionDataReceived(EftTransactionType.VoidLast, toPay, PaymentType.Card, "", "", true, "", "", 2, "voidPrevious", string.Empty, null), null, 0);
                    Message.Show(owner, Strings.List[1], Strings.List[486], "Storniranje transakcije prekinuto.");
                    return;
                }
                catch (PosTerminalException)
                {
                    w.Hide();
                    host.SetEftTransactionDataReceived(new EftTransactionDataReceived(EftTransactionType.VoidLast, toPay, PaymentType.Card, "", "", true, "", "", 3, "voidPrevious", string.Empty, null), null, 0);
                    Message.Show(owner, Strings.List[1], Strings.List[486], "Storniranje transakcije prekinuto.");
                    return;
                }
                w.Close();
            }
            else
            {

                // Any pick other than VoidLast and None reprints the last transaction slip from
                // the terminal's own data.
                w = Wait.Show("Obrada u toku, molim sačekajte...");

                // -9 is the fallback when the eft.sequence setting is missing, and that case ends
                // the reprint with a message.
                int seq = Albeno.Pos.Setup.Get("eft.sequence", -9);
                if (seq == -9)
                {
                    OnLogger.OnDebugLog("Getting eft.sequence flag, Seq equals null.");
                    w.Hide();
                    w.Close();
                    MessageAlert.Show(owner, "Nema podataka o transakcijama, štampa kopije nije moguće.");
                    return;
                }
                string fiscalName = "Plaćanje karticom";
                bool again;
                short cnt = 0;
                try
                {
                    // Each pass steps the sequence back by one, wraps -1 to 9999 and queries the
                    // terminal. It repeats while no card number comes back, for at most 6 queries:
                    // a stored 2 queries 1, 0, 9999, 9998, 9997 and 9996.
                    do
                    {
                        again = false;
                        seq = seq - 1;
                        if (seq == -1)
                        {
                            seq = 9999;
                        }
                        cnt++;
                        authorizationResponse = posTerminal.LastTransactionData((ushort)seq);
                        if (authorizationResponse == null || string.IsNullOrEmpty(authorizationResponse.CardNumber))
                        {
                            if (cnt < 6)
                                again = true;
                        }
                    }
                    while (again);
                }
                catch (Exception ex)
                {
                    // Any exception while querying discards the response, so the reprint is
                    // refused below.
                    authorizationResponse = null;
                    OnLogger.OnErrorLog("Last transaction Exception has been thrown. Seq equals " + seq, ex);
                }
                w.Hide();
                w.Close();

                if (authorizationResponse == null || string.IsNullOrEmpty(authorizationResponse.CardNumber))
                {
                    MessageAlert.Show(owner, "Nema podataka o poslednjoj transakciji, štampa kopije nije moguće.");
                    return;
                }

                // The reprint slip uses the width read in the constructor, and Print is called
                // with 2.
                INonFiscalPrintManager messPrint = new PrintBullSaleFactory().Create(host, authorizationResponse, 0, width);
                IPosTerminalNonFiscalPrintManager pm = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, owner, this.fiscal, fiscalName);
                pm.Print(messPrint, 2);
            }
        }
    }
}
