/*
 * Adapts the terminal manager to IPosTerminal by running each terminal operation (issuer totals,
 * close day, authorization, void) on a new thread while the calling thread blocks on one shared
 * SynchronizationManager. Each public method fills a parameters object, starts a worker with it
 * and waits. The worker stores the converted result in that object's Response and calls Set, or
 * wraps the failure in a PosTerminal exception and calls Throw. The caller then returns Response,
 * or unwraps and rethrows the exception. Connection and login members do nothing, and Activate,
 * CashBack and LastTransactionData return null.
 */
using System;
using System.Text;
using System.Threading;
using Albeno.HypercomAsseco;
using Albeno.Commons.Threading;
using Albeno.Pos.Devices.CVM.Common;

namespace Albeno.Pos.Devices {
    class AssecoEcrApiPosTerminal : IPosTerminal {
        private readonly IPosTerminalConfiguration configuration = null;
        private readonly ITerminalManager manager = null;
        /// <summary>
        /// One instance serves every operation: public methods Wait on it, and the worker they
        /// start releases it with Set or Throw.
        /// </summary>
        private readonly SynchronizationManager synchronizationManager = null;

        public AssecoEcrApiPosTerminal(IPosTerminalConfiguration configuration, ITerminalManager manager) {
            this.configuration = configuration;
            this.manager = manager;
            this.synchronizationManager = new SynchronizationManager(false);
        }

        #region IPosTerminal Members

        /// <summary>
        /// Connect and Disconnect are empty, so no step here has to run before the terminal manager
        /// is called.
        /// </summary>
        public void Connect() {
        }

        public void Disconnect() {
        }

        public bool InstallmentsCapability {
            get { return configuration.InstallmentsCapability; }
        }

        public int TransactionTimeout {
            get { return configuration.TransactionTimeout; }
        }

        public string PrinterFlag {
            get { return configuration.PrintToPrinter; }
        }

        /// <summary>
        /// The setter discards the value, so retry counts given here have no effect.
        /// </summary>
        public int LoginRepeat {
            set { }
        }

        public void Login(string cashierId, string password) {
        }

        public void Logout() {
        }

        /// <summary>
        /// Issuer totals without host batch numbers; CurrentTotals runs the same worker and differs
        /// only by asking for them.
        /// </summary>
        public AuthorizationReponse CurrentIssuerTotals() {
            try {
                CloseDayParameters parameters = new CloseDayParameters();
                parameters.GetHostBatchNumbers = false;
                Thread thread = new Thread(new ParameterizedThreadStart(CurrentIssuerTotalsThread));
                thread.Start(parameters);
                // Blocks until the worker calls Set or Throw. A worker failure comes back here as
                // a SynchronizationManagerException, whose inner exception (the wrapped
                // PosTerminal exception) is rethrown below.
                synchronizationManager.Wait();

                // Response is read only after Wait returns, because the worker thread writes it.
                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Same flow as CurrentIssuerTotals, but GetHostBatchNumbers is true.
        /// </summary>
        public AuthorizationReponse CurrentTotals() {
            try {
                CloseDayParameters parameters = new CloseDayParameters();
                parameters.GetHostBatchNumbers = true;
                Thread thread = new Thread(new ParameterizedThreadStart(CurrentIssuerTotalsThread));
                thread.Start(parameters);
                synchronizationManager.Wait();

                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Worker for both totals calls. Every exit must end in Set or Throw, otherwise the waiting
        /// caller stays blocked; any other exception is handed back as a terminal failure.
        /// </summary>
        private void CurrentIssuerTotalsThread(object parameters) {
            try {
                CloseDayParameters closeDayParameters = parameters as CloseDayParameters;

                // The printer flag is read from configuration on the worker thread and stored on
                // the parameters object before being passed to the manager.
                closeDayParameters.PrinterFlag = this.configuration.PrintToPrinter;
                // The manager result goes through AssecoAuthorizationResponseConverter before Set
                // releases the waiting caller, so Response is in place when Wait returns.
                closeDayParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.CurrentIssuerTotals(closeDayParameters.PrinterFlag, closeDayParameters.GetHostBatchNumbers));
                synchronizationManager.Set();
            } catch (Albeno.HypercomAsseco.PosTerminalTransactionRejectionException e) {
                // A rejection gets its own exception type so callers can tell a declined request
                // from a technical failure.
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Current Issuer Totals - on close day has been rejected.", e));
            } catch (Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Current Issuer Totals - on close day has failed.", e));
            } catch (Exception e) {
                // Catching everything else ensures Throw is still called, so the blocked caller is
                // never left waiting.
                synchronizationManager.Throw(new PosTerminalException("Current Issuer Totals - on close day has failed.", e));
            }
        }

        /// <summary>
        /// Unlike the totals calls, CloseDay sets no batch-number option; its worker passes only
        /// the printer flag.
        /// </summary>
        public AuthorizationReponse CloseDay() {
            try {
                CloseDayParameters parameters = new CloseDayParameters();
                Thread thread = new Thread(new ParameterizedThreadStart(CloseDayThread));
                thread.Start(parameters);
                synchronizationManager.Wait();

                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Worker for CloseDay. The same rule applies: it must finish with Set or Throw, so any
        /// other exception is handed back as a terminal failure.
        /// </summary>
        private void CloseDayThread(object parameters) {
            try {
                CloseDayParameters closeDayParameters = parameters as CloseDayParameters;

                closeDayParameters.PrinterFlag = this.configuration.PrintToPrinter;
                // The close-day result is converted like the totals result and stored before Set.
                closeDayParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.CloseDay(closeDayParameters.PrinterFlag));
                synchronizationManager.Set();
            } catch (Albeno.HypercomAsseco.PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Close day has been rejected.", e));
            } catch (Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Close day has failed.", e));
            } catch (Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Close day has failed.", e));
            }
        }

        /// <summary>
        /// Here the printer flag is captured on the caller's thread before the worker starts.
        /// </summary>
        public AuthorizationReponse Authorize(decimal amount) {
            try {
                AuthorizationParameters parameters = new AuthorizationParameters();
                parameters.Amount = amount;
                parameters.PrinterFlag = this.configuration.PrintToPrinter;
                // The delegate type takes an object, so this binds to the private
                // Authorize(object) overload rather than to the public ones.
                Thread thread = new Thread(new ParameterizedThreadStart(Authorize));
                thread.Start(parameters);
                synchronizationManager.Wait();

                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// A nonzero installment count makes the worker call the installment form of Authorise.
        /// </summary>
        public AuthorizationReponse Authorize(decimal amount, int installments) {
            try {
                AuthorizationParameters parameters = new AuthorizationParameters();
                parameters.Amount = amount;
                parameters.Installments = installments;
                parameters.PrinterFlag = this.configuration.PrintToPrinter;
                Thread thread = new Thread(new ParameterizedThreadStart(Authorize));
                thread.Start(parameters);
                synchronizationManager.Wait();

                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        private void Authorize(object parameters) {
            try {
                AuthorizationParameters authorizationParameters = parameters as AuthorizationParameters;
                // The installment count selects the manager overload: with Installments 3 the
                // three-argument Authorise is called, and with 0 the amount-only one. The
                // amount-only public overload never sets Installments, so it takes the second
                // branch only while that property starts at 0.
                if (authorizationParameters.Installments != 0)
                    authorizationParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Authorise(
                        authorizationParameters.Amount,
                        authorizationParameters.Installments,
                        authorizationParameters.PrinterFlag));
                else
                    authorizationParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Authorise(
                        authorizationParameters.Amount,
                        authorizationParameters.PrinterFlag));

                // Set is reached only after either branch has stored its converted response.
                synchronizationManager.Set();
            } catch (Albeno.HypercomAsseco.PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Authorization has been rejected.", e));
            } catch (Albeno.HypercomAsseco.PosTerminalException e) {
                // Both manager failures and unexpected exceptions are reported as
                // PosTerminalException with the same text; only rejection differs.
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem", e));
            } catch (Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem", e));
            }
        }

        /// <summary>
        /// AuthorizationCode is copied into the parameters, but the worker passes only
        /// TransactionNumber and the printer flag to the manager.
        /// </summary>
        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters) {
            try {
                VoidParameters parameters = new VoidParameters();
                parameters.AuthorizationCode = voidLastParameters.AuthorizationCode;
                parameters.TransactionNumber = voidLastParameters.TransactionNumber;
                parameters.PrinterFlag = this.configuration.PrintToPrinter;
                Thread thread = new Thread(new ParameterizedThreadStart(VoidLast));
                thread.Start(parameters);
                synchronizationManager.Wait();

                return parameters.Response;
            } catch (SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        private void VoidLast(object parameters) {
            try {
                VoidParameters voidParameters = parameters as VoidParameters;

                // Void uses the transaction number from the caller's void parameters, not any
                // state kept by this class.
                voidParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Void(voidParameters.TransactionNumber, voidParameters.PrinterFlag));
                synchronizationManager.Set();
            } catch (Albeno.HypercomAsseco.PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Transaction rejected.", e));
            } catch (Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem.", e));
            } catch (Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem.", e));
            }
        }

        /// <summary>
        /// Activate, CashBack and LastTransactionData are not supported and return null without
        /// contacting the terminal.
        /// </summary>
        public AuthorizationReponse Activate(string pan, string expiry, decimal amount) {
            return null;
        }

        public AuthorizationReponse CashBack(decimal amount, decimal amount2) {
            return null;
        }

        public AuthorizationReponse LastTransactionData(ushort sequenceNumber) {
            return null;
        }

        /// <summary>
        /// Declared for the interface; nothing in this class raises it.
        /// </summary>
        public event OnDisplayMessageHandler OnDisplayMessage;

        /// <summary>
        /// Returns an empty string, so there is no start-of-processing message to display.
        /// </summary>
        public string DisplayMessageStartProcessing() {
            return string.Empty;
        }

        #endregion
    }
}
