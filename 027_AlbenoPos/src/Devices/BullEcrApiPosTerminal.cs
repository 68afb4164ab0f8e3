/*
 * Connects the POS to a terminal manager from the IngenicoBull library through the IPosTerminal
 * interface. Capability and timeout properties read straight from IPosTerminalConfiguration.
 * Connect, login, transaction and close-day calls go to ITerminalManager. Transaction results pass
 * through BullAuthorizationResponseConverter, and library exceptions are rethrown as PosTerminal
 * exception types. The cashier id that Login stores is reused by Logout and CloseDay, so Login has
 * to run first. Display messages raised by the manager are passed on to subscribers of
 * OnDisplayMessage, whose handler list is updated without locks.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Albeno.IngenicoBull;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class BullEcrApiPosTerminal : IPosTerminal
    {
        /// <summary>
        /// Supplies InstallmentsCapability, TransactionTimeout and PrintToPrinter, read again on
        /// every property access rather than cached.
        /// </summary>
        private readonly IPosTerminalConfiguration configuration;


        private readonly ITerminalManager manager;
        /// <summary>
        /// Set by Login and passed to Logout and CloseDay, so it stays null until the first Login.
        /// It is assigned before the manager call, so a failed Login still leaves the new id here.
        /// </summary>
        private string cashierId;
        /// <summary>
        /// Used only by CloseDay to collect EFT totals for the close-day result.
        /// </summary>
        private Host host;

        /// <summary>
        /// Backing delegate for OnDisplayMessage; it is changed only through the compare-exchange
        /// loops in the event accessors.
        /// </summary>
        private OnDisplayMessageHandler onDisplayMessageHandler;
        /// <summary>
        /// Centers each line of the start-processing prompt.
        /// </summary>
        private IFormatter format = new Formatter(20, 42);

        public BullEcrApiPosTerminal(IPosTerminalConfiguration configuration, ITerminalManager manager, Host host)
        {
            this.configuration = configuration;
            this.manager = manager;
            this.host = host;
            // The subscription is made at construction, so manager messages arrive before anyone
            // subscribes to OnDisplayMessage; while the backing delegate is null, those messages
            // are dropped.
            this.manager.OnDisplayMessageHandler += manager_OnDisplayMessageHandler;
        }

        #region IPosTerminal Members

        public void Connect()
        {
            this.manager.Connect();
        }

        public void Disconnect()
        {
            this.manager.Disconnect();
        }

        public bool InstallmentsCapability
        {
            get { return this.configuration.InstallmentsCapability; }
        }

        public int TransactionTimeout
        {
            get { return this.configuration.TransactionTimeout; }
        }

        public string PrinterFlag
        {
            get { return this.configuration.PrintToPrinter; }
        }

        public int LoginRepeat
        {
            // Write-only: the value goes straight to the manager and cannot be read back through
            // this class.
            set
            {
                this.manager.LoginRepeat = value;
            }
        }
        public void Login(string cashierId, string password)
        {
            // During a break Login does nothing and keeps the previous cashier id.
            if (Host.UserOnBreak)
                return;

            try
            {
                this.cashierId = cashierId;
                this.manager.Login(cashierId, password);
            }
            catch (IngenicoBullException e)
            {
                // Callers see only PosTerminalException, with the library exception kept as the
                // inner exception.
                throw new PosTerminalException("Login failed.", e);
            }
        }

        public void Logout()
        {
            // Logout is skipped during a break, as Login is.
            if (Host.UserOnBreak)
                return;
            try
            {
                // Sends the id stored by the last Login. An IngenicoBullException here is caught
                // and discarded, so Logout does not report terminal failures.
                this.manager.Logout(cashierId);
            }
            catch (IngenicoBullException)
            {
            }
        }

        public AuthorizationReponse CurrentIssuerTotals()
        {
            return null;
        }

        public AuthorizationReponse CurrentTotals()
        {
            return null;
        }

        public AuthorizationReponse CloseDay()
        {
            try
            {
                // Closes the day for the stored cashier. A null response falls through to the
                // final return null.
                var administrativeResponse = manager.CloseDay(cashierId);
                if (administrativeResponse != null)
                {
                    AuthorizationReponse returnObj = new AuthorizationReponse();
                    // Terminal, batch and per-acquirer totals are filled only when the response
                    // carries CardTotal. Otherwise the result holds at most the summary built from
                    // the optional field.
                    if (administrativeResponse.CardTotal != null)
                    {
                        returnObj.TID = administrativeResponse.CardTotal.Tid;
                        returnObj.BatchNumber = administrativeResponse.CardTotal.Bid;
                        // The date is local time at the moment of processing, not a value reported
                        // by the terminal.
                        returnObj.TransactionDate = DateTime.Now.ToString("yyyy.MM.ddTHH:mm:ss");
                        returnObj.ECRProtocolType = ECRProtocolType.Bull;

                        // The list starts empty and goes to host.EftTransactionTotal with the
                        // cash-back type. The Bull totals manager then combines it with the
                        // terminal response.
                        IList<AdministrativeResponseTotal> administrativeResponseTotals = new List<AdministrativeResponseTotal>();
                        host.EftTransactionTotal(administrativeResponseTotals, EftTransactionType.PurchaseWithCashBack);

                        IAdministrativeResponseTotalManager administrativeResponseTotalManager = new BullAdministrativeResponseTotalManager(administrativeResponseTotals, administrativeResponse);
                        IList<TotalV3> totals = administrativeResponseTotalManager.Manage();
                        // Each managed total is copied field by field into a new TotalV3 before it
                        // is added to the result.
                        foreach (TotalV3 item in totals)
                        {
                            var totalItem = new TotalV3();
                            totalItem.AcquirerName = item.AcquirerName;
                            totalItem.DebitTransactionAmount = item.DebitTransactionAmount;
                            totalItem.DebitTransactionCount = item.DebitTransactionCount;
                            totalItem.RefundTransactionAmount = item.RefundTransactionAmount;
                            totalItem.RefundTransactionCount = item.RefundTransactionCount;
                            totalItem.SpdhHostTotals = item.SpdhHostTotals;
                            totalItem.SpdhTerminalTotals = item.SpdhTerminalTotals;
                            totalItem.AcquirerTransactionAmount = item.AcquirerTransactionAmount;
                            totalItem.AcquirerTransactionCount = item.AcquirerTransactionCount;
                            returnObj.TotalV3.Add(totalItem);
                        }
                    }
                    if (!string.IsNullOrEmpty(administrativeResponse.OptionalAdministrativeResponseDataField1))
                    {
                        // The field is read as count;amount with the amount in hundredths.
                        // Example: "12;34550" gives Amount2 = 12 and Amount1 = 345.50.
                        var arr = administrativeResponse.OptionalAdministrativeResponseDataField1.Split(';');
                        int totalCount = 0;
                        decimal totalValue = 0;
                        // A missing second part, non-numeric text or a number outside the int
                        // range throws here. Both values then fall back to zero instead of failing
                        // the close.
                        try
                        {
                            totalCount = int.Parse(arr[0]);
                            decimal temp = int.Parse(arr[1]);
                            totalValue = temp / (decimal)100;
                        }
                        catch
                        {
                            totalCount = 0;
                            totalValue = (decimal)0;
                        }
                        // The summary row uses a fixed label, with the value in Amount1 and the
                        // count in Amount2.
                        returnObj.Acquirer = "SVE UKUPNO:";
                        returnObj.Amount1 = totalValue;
                        returnObj.Amount2 = totalCount;
                    }
                    return returnObj;
                }
                return null;
            }
            catch (IngenicoBullException e)
            {
                // Only IngenicoBullException is wrapped; exceptions from the host or the totals
                // manager propagate unchanged.
                throw new PosTerminalException("Close day has failed.", e);
            }
        }

        public AuthorizationReponse Authorize(decimal amount)
        {
            try
            {
                // A rejection, an ECR API error and any other IngenicoBullException each map to a
                // different PosTerminal exception type. If the specific exceptions derive from
                // IngenicoBullException, C# requires their catches to stay ahead of the general
                // one.
                return BullAuthorizationResponseConverter.Convert(manager.Authorize(amount));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", e);
            }
            catch (IngenicoBullApiException e)
            {
                throw new PosTerminalEcrApiException("PosTerminalEcrApiException exception has been caught. Trying to retrieve transaction status from pos terminal log ", e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Problem with the pos terminal.", e);
            }
        }

        public AuthorizationReponse Authorize(decimal amount, int installments)
        {
            try
            {
                // Same mapping as the single-payment Authorize, with the installment count
                // forwarded unchanged; only the general failure message differs.
                return BullAuthorizationResponseConverter.Convert(manager.Authorize(amount, installments));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", e);
            }
            catch (IngenicoBullApiException e)
            {
                throw new PosTerminalEcrApiException("PosTerminalEcrApiException exception has been caught. Trying to retrieve transaction status from pos terminal log ", e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Generic Ingenico problem.", e);
            }
        }

        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters)
        {
            try
            {
                // There is no IngenicoBullApiException branch, so that failure is not turned into
                // PosTerminalEcrApiException here.
                return BullAuthorizationResponseConverter.Convert(manager.VoidLast(voidLastParameters.AuthorizationCode, voidLastParameters.TransactionNumber));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Generic Ingenico problem.", e);
            }
        }

        public AuthorizationReponse Activate(string pan, string expiry, decimal amount)
        {
            try
            {
                // Forwards pan, expiry and amount unchanged and uses the same three-way exception
                // mapping as Authorize.
                return BullAuthorizationResponseConverter.Convert(manager.Activate(pan, expiry, amount));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", e);
            }
            catch (IngenicoBullApiException e)
            {
                throw new PosTerminalEcrApiException("PosTerminalEcrApiException exception has been caught. Trying to retrieve transaction status from pos terminal log ", e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Generic Ingenico problem.", e);
            }
        }

        public AuthorizationReponse CashBack(decimal amount, decimal amount2)
        {
            try
            {
                // Both amounts are forwarded as given. The rejection and general messages are
                // tagged with CashBack.
                return BullAuthorizationResponseConverter.Convert(manager.CashBack(amount, amount2));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected. (CashBack)", e);
            }
            catch (IngenicoBullApiException e)
            {
                throw new PosTerminalEcrApiException("PosTerminalEcrApiException exception has been caught. Trying to retrieve transaction status from pos terminal log ", e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Problem with the pos terminal. (CashBack)", e);
            }
        }

        /// <summary>
        /// for troubleshooting 
        /// </summary>
        /// <param name="sequenceNumber"></param>
        /// <returns></returns>
        public AuthorizationReponse LastTransactionData(ushort sequenceNumber)
        {
            try
            {
                // A rejection message names the requested sequence number. This method has no
                // separate ECR API branch.
                return BullAuthorizationResponseConverter.Convert(manager.LastTransactionData(sequenceNumber));
            }
            catch (AuthorizationFailureException e)
            {
                throw new PosTerminalTransactionRejectedException(string.Format("Last transaction data not allowed for sequence number: {0}", sequenceNumber), e);
            }
            catch (IngenicoBullException e)
            {
                throw new PosTerminalException("Generic Ingenico problem. (OnLastTransactionData)", e);
            }
        }

        #endregion

        private void manager_OnDisplayMessageHandler(object sender, string message)
        {
            // The delegate is null when nobody has subscribed, and then the message is dropped.
            if (this.onDisplayMessageHandler != null)
            {
                this.onDisplayMessageHandler(sender, message);
            }
        }

        public event OnDisplayMessageHandler OnDisplayMessage
        {
            add
            {
                OnDisplayMessageHandler original;
                OnDisplayMessageHandler onDisplayMessageHandler = this.onDisplayMessageHandler;
                do
                {
                    // Builds the combined delegate from a snapshot and swaps it in only if the
                    // field still holds that snapshot. If another thread changed the field in
                    // between, CompareExchange returns the newer value and the loop retries with
                    // it.
                    original = onDisplayMessageHandler;
                    OnDisplayMessageHandler updated = (OnDisplayMessageHandler)System.Delegate.Combine(original, value);
                    onDisplayMessageHandler = Interlocked.CompareExchange<OnDisplayMessageHandler>(ref this.onDisplayMessageHandler, updated, original);
                }
                while (onDisplayMessageHandler != original);
            }
            remove
            {
                OnDisplayMessageHandler original;
                OnDisplayMessageHandler onDisplayMessageHandler = this.onDisplayMessageHandler;
                do
                {
                    // Same retry loop as add, but using Delegate.Remove. Removing a handler that
                    // is not subscribed leaves the list unchanged.
                    original = onDisplayMessageHandler;
                    OnDisplayMessageHandler updated = (OnDisplayMessageHandler)System.Delegate.Remove(original, value);
                    onDisplayMessageHandler = Interlocked.CompareExchange<OnDisplayMessageHandler>(ref this.onDisplayMessageHandler, updated, original);
                }
                while (onDisplayMessageHandler != original);
            }
        }

        public string DisplayMessageStartProcessing()
        {
            // Returns three fixed prompt lines, each centered, joined by Environment.NewLine.
            string message1 = format.AlignCenter("PRISLONITE, UBACITE");
            string message2 = format.AlignCenter(format.AlignCenter("ILI PROVUCITE"));
            string message3 = format.AlignCenter(format.AlignCenter("KARTICU"));
            return message1 + Environment.NewLine + message2 + Environment.NewLine + message3;
        }
    }
}
