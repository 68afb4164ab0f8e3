/*
 * Runs each Asseco terminal operation on its own worker thread while the calling thread blocks. A
 * public method fills a parameter object, starts a Thread on the matching private worker, and
 * waits on the shared synchronizationManager. The worker calls the ITerminalManager, converts the
 * result with AssecoAuthorizationResponseConverter, stores it in the parameter object and calls
 * Set; on failure it calls Throw with a wrapped exception instead. The public method then returns
 * the stored Response, or rethrows the InnerException of the SynchronizationManagerException it
 * catches. The printer flag, timeout and installment support all come from the injected
 * configuration.
 */
using System;
using System.Threading;
using Albeno.Commons.Threading;
using Albeno.HypercomAsseco;

namespace Albeno.Pos.Devices {

    internal class AssecoEcrApiPosTerminal : IPosTerminal {
        private readonly IPosTerminalConfiguration configuration;
        private readonly ITerminalManager manager;
        /// <summary>
        /// Shared by every operation below. Each public method waits on this one instance, and each
        /// worker signals it with Set on success or Throw on failure.
        /// </summary>
        private readonly SynchronizationManager synchronizationManager;
        /// <summary>
        /// Backing delegate for OnDisplayMessage. It is changed only through the compare-and-swap
        /// loops in the add and remove accessors.
        /// </summary>
        private OnDisplayMessageHandler dh;

        public AssecoEcrApiPosTerminal(IPosTerminalConfiguration configuration,
                                    ITerminalManager manager) {
            this.configuration = configuration;
            this.manager = manager;
            this.synchronizationManager = new SynchronizationManager(false);
        }

        public void Connect() {
        }

        public void Disconnect() {
        }

        /// <summary>
        /// These properties are passed straight through from configuration. PrinterFlag is also the
        /// value PosTerminalNonFiscalPrintManagerFactory compares with "1".
        /// </summary>
        public bool InstallmentsCapability {
            get {
                return configuration.InstallmentsCapability;
            }
        }

        public int TransactionTimeout {
            get {
                return configuration.TransactionTimeout;
            }
        }

        public string PrinterFlag {
            get {
                return configuration.PrintToPrinter;
            }
        }

        public int LoginRepeat {
            set {
            }
        }

        public void Login(string cashierId, string password) {
        }

        public void Logout() {
        }

        /// <summary>
        /// Requests issuer totals without host batch numbers. Setting GetHostBatchNumbers to false
        /// is the only difference from CurrentTotals.
        /// </summary>
        public AuthorizationReponse CurrentIssuerTotals() {
            try {
                CloseDayParameters closeDayParameters = new CloseDayParameters();
                closeDayParameters.GetHostBatchNumbers = false;

                Thread thread = new Thread(CurrentIssuerTotalsThread);
                thread.Start(closeDayParameters);
                // Blocks until the worker calls Set or Throw. The Response read afterwards is the
                // one the worker stored in this same closeDayParameters object.
                synchronizationManager.Wait();
                return closeDayParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        public AuthorizationReponse CurrentTotals() {
            try {
                CloseDayParameters closeDayParameters = new CloseDayParameters();
                // Uses the same worker as CurrentIssuerTotals, but asks the manager to include
                // host batch numbers.
                closeDayParameters.GetHostBatchNumbers = true;

                Thread thread = new Thread(CurrentIssuerTotalsThread);
                thread.Start(closeDayParameters);
                synchronizationManager.Wait();
                return closeDayParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Shared worker for both totals calls. It reads the printer flag from configuration on the
        /// worker thread and passes it, with GetHostBatchNumbers, to manager.CurrentIssuerTotals.
        /// </summary>
        private void CurrentIssuerTotalsThread(object parameters) {
            try {
                CloseDayParameters closeDayParameters = parameters as CloseDayParameters;
                closeDayParameters.PrinterFlag = configuration.PrintToPrinter;
                closeDayParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.CurrentIssuerTotals(closeDayParameters.PrinterFlag, closeDayParameters.GetHostBatchNumbers));
                synchronizationManager.Set();
            } catch(PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Current Issuer Totals - on close day has been rejected.", e));
            } catch(Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Current Issuer Totals - on close day has failed.", e));
            } catch(Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Current Issuer Totals - on close day has failed.", e));
            }
        }

        /// <summary>
        /// Closes the day on the terminal. Unlike the totals calls there is no batch-number option;
        /// the only input is the printer flag the worker sets.
        /// </summary>
        public AuthorizationReponse CloseDay() {
            try {
                CloseDayParameters closeDayParameters = new CloseDayParameters();
                Thread thread = new Thread(CloseDayThread);
                thread.Start(closeDayParameters);
                synchronizationManager.Wait();
                return closeDayParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// PrinterFlag is set here inside the worker rather than in CloseDay, and it is the only
        /// value passed to manager.CloseDay.
        /// </summary>
        private void CloseDayThread(object parameters) {
            try {
                CloseDayParameters closeDayParameters = parameters as CloseDayParameters;
                closeDayParameters.PrinterFlag = configuration.PrintToPrinter;
                closeDayParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.CloseDay(closeDayParameters.PrinterFlag));
                synchronizationManager.Set();
            } catch(PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Close day has been rejected.", e));
            } catch(Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Close day has failed.", e));
            } catch(Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Close day has failed.", e));
            }
        }

        public AuthorizationReponse Authorize(decimal amount) {
            try {
                AuthorizationParameters authorizationParameters = new AuthorizationParameters();
                authorizationParameters.Amount = amount;
                authorizationParameters.PrinterFlag = configuration.PrintToPrinter;
                Thread thread = new Thread(Authorize);
                thread.Start(authorizationParameters);
                synchronizationManager.Wait();
                return authorizationParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// With installments set to 0 this is the same request as Authorize(amount), because the
        /// worker uses the installments overload of Authorise only for a non-zero count.
        /// </summary>
        public AuthorizationReponse Authorize(decimal amount, int installments) {
            try {
                AuthorizationParameters authorizationParameters = new AuthorizationParameters();
                authorizationParameters.Amount = amount;
                authorizationParameters.Installments = installments;
                authorizationParameters.PrinterFlag = configuration.PrintToPrinter;

                Thread thread = new Thread(Authorize);
                thread.Start(authorizationParameters);
                synchronizationManager.Wait();
                return authorizationParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Worker shared by both Authorize overloads. If the thread was started with another type,
        /// the cast gives null, and the resulting exception is reported as a generic
        /// PosTerminalException.
        /// </summary>
        private void Authorize(object parameters) {
            try {
                AuthorizationParameters authorizationParameters = parameters as AuthorizationParameters;
                // Any non-zero count, including a negative one, selects the three-argument
                // Authorise. Zero selects the plain sale.
                if(authorizationParameters.Installments != 0) {
                    authorizationParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Authorise(authorizationParameters.Amount, authorizationParameters.Installments, authorizationParameters.PrinterFlag));
                } else {
                    authorizationParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Authorise(authorizationParameters.Amount, authorizationParameters.PrinterFlag));
                }
                synchronizationManager.Set();
            } catch(PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Authorization has been rejected.", e));
            } catch(Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem", e));
            } catch(Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem", e));
            }
        }

        /// <summary>
        /// The manager is told which transaction to void by TransactionNumber, and the printer flag
        /// comes from configuration as it does for sales.
        /// </summary>
        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters) {
            try {
                VoidParameters voidParameters = new VoidParameters();
                voidParameters.AuthorizationCode = voidLastParameters.AuthorizationCode;
                voidParameters.TransactionNumber = voidLastParameters.TransactionNumber;
                voidParameters.PrinterFlag = configuration.PrintToPrinter;
                new Thread(VoidLast).Start(voidParameters);
                synchronizationManager.Wait();
                return voidParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        private void VoidLast(object parameters) {
            try {
                VoidParameters voidParameters = parameters as VoidParameters;
                voidParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.Void(voidParameters.TransactionNumber, voidParameters.PrinterFlag));
                synchronizationManager.Set();
            } catch(PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Transaction rejected.", e));
            } catch(Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem.", e));
            } catch(Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem.", e));
            }
        }

        public AuthorizationReponse Activate(string pan, string expiry, decimal amount) {
            return null;
        }

        /// <summary>
        /// amount and amount2 are carried in AuthorizationParameters.Amount and Amount2. The
        /// converter later reports the cash part as Amount2, taken from the response's CashAmount.
        /// </summary>
        public AuthorizationReponse CashBack(decimal amount, decimal amount2) {
            try {
                AuthorizationParameters authorizationParameters = new AuthorizationParameters();
                authorizationParameters.Amount = amount;
                authorizationParameters.Amount2 = amount2;
                authorizationParameters.PrinterFlag = configuration.PrintToPrinter;
                Thread thread = new Thread(CashBack);
                thread.Start(authorizationParameters);
                synchronizationManager.Wait();
                return authorizationParameters.Response;
            } catch(SynchronizationManagerException e) {
                throw e.InnerException;
            }
        }

        private void CashBack(object parameters) {
            try {
                AuthorizationParameters authorizationParameters = parameters as AuthorizationParameters;
                // The manager's CashBack takes the printer flag between the two amounts, so its
                // argument order differs from this class's CashBack(amount, amount2).
                authorizationParameters.Response = AssecoAuthorizationResponseConverter.Convert(manager.CashBack(authorizationParameters.Amount, authorizationParameters.PrinterFlag, authorizationParameters.Amount2));
                synchronizationManager.Set();
            } catch(PosTerminalTransactionRejectionException e) {
                synchronizationManager.Throw(new PosTerminalTransactionRejectedException("Authorization (CashBack Sale + Cash) has been rejected.", e));
            } catch(Albeno.HypercomAsseco.PosTerminalException e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem (CashBack Sale + Cash)", e));
            } catch(Exception e) {
                synchronizationManager.Throw(new PosTerminalException("Generic Asseco problem (CashBack Sale + Cash)", e));
            }
        }

        public AuthorizationReponse LastTransactionData(ushort sequenceNumber) {
            return null;
        }

        /// <summary>
        /// Lock-free subscription. Each accessor reads dh, builds the combined or reduced delegate,
        /// and stores it with Interlocked.CompareExchange only if dh still holds the value it read.
        /// If another thread changed dh in the meantime, CompareExchange returns the newer value
        /// and the loop retries with it, so no concurrent add or remove is lost.
        /// </summary>
        public event OnDisplayMessageHandler OnDisplayMessage {
            add {
                OnDisplayMessageHandler prevHandler;
                OnDisplayMessageHandler nextHandler = dh;
                do {
                    prevHandler = nextHandler;
                    OnDisplayMessageHandler newHandler = (OnDisplayMessageHandler)System.Delegate.Combine(prevHandler, value);
                    nextHandler = System.Threading.Interlocked.CompareExchange(ref dh, newHandler, prevHandler);
                } while(nextHandler != prevHandler);
            }
            remove {
                OnDisplayMessageHandler prevHandler;
                OnDisplayMessageHandler nextHandler = dh;
                do {
                    prevHandler = nextHandler;
                    OnDisplayMessageHandler newHandler = (OnDisplayMessageHandler)System.Delegate.Remove(prevHandler, value);
                    nextHandler = System.Threading.Interlocked.CompareExchange(ref dh, newHandler, prevHandler);
                } while(nextHandler != prevHandler);
            }
        }


        public string DisplayMessageStartProcessing() {
            return String.Empty;
        }
    }
}
