/*
 * Drives the payment terminal through one communicator and four commands: sale and void share one
 * command, confirm and reject share another, and reprints and day closing each have their own.
 * Every operation adds named parameters to its command, executes it, then casts the command's
 * untyped ResponseValue to the expected interface. A null value, a wrong type or a failing read
 * all end in a failure exception rather than a null return. The factory calls Initialize once
 * before handing the manager out.
 */
using System;
using Dratetia.ePay.Messages;

namespace PririDex
{
    /// <summary>
    /// Values passed as the AuthorizationType parameter; IRequestFactory also takes one of these to
    /// build a request.
    /// </summary>
    public enum AuthorizationRequestType
    {
        PerformSale,

        PerformVoid,

        ConfirmTransaction,

        RejectTransaction,

        PerformDailyClosing,

        ReprintSlip,

        ReprintLastSlip
    }

    public class TerminalManager : ITerminalManager, IInitializable
    {
        private readonly ICommunicator communicator;
        private readonly ICommand closeDay;
        private readonly ICommand authorization;
        private readonly ICommand confirm;
        private readonly ICommand prints;

        /// <summary>
        /// All four are ICommand, so passing them in the wrong order still compiles and silently
        /// routes requests to the wrong command.
        /// </summary>
        public TerminalManager(
            ICommunicator communicator,
            ICommand authorization,
            ICommand confirm,
            ICommand prints,
            ICommand closeDay)
        {
            this.communicator = communicator;
            this.closeDay = closeDay;
            this.authorization = authorization;
            this.confirm = confirm;
            this.prints = prints;
        }

        /// <summary>
        /// Initializes each command in a fixed order; the communicator is not touched here and is
        /// connected separately through Connect.
        /// </summary>
        public void Initialize()
        {
            EpLogger.Log.Info("Initializing TerminalManager.");
            closeDay.Initialize();
            authorization.Initialize();
            confirm.Initialize();
            prints.Initialize();
        }

        public void Connect()
        {
            EpLogger.Log.Info("Connecting the communicator.");
            communicator.Connect();
        }

        public void Disconnect()
        {
            EpLogger.Log.Info("Disconnecting the communicator.");
            communicator.Disconnect();
        }

        public ICheckStateResponse CheckState()
        {
            EpLogger.Log.Info("CheckState of pos terminal.");
            return communicator.CheckState();
        }

        public IAdministrativeResponse CloseDay()
        {
            EpLogger.Log.Info("Connecting the communicator. CloseDays");
            // Only the request type and an empty terminal name are set; no amount or invoice
            // number is passed for day closing.
            closeDay.AddParameter("AuthorizationType", AuthorizationRequestType.PerformDailyClosing);
            closeDay.AddParameter("terminalName", "");
            closeDay.Execute();

            // The catch turns any failure to read or cast ResponseValue into null, so both a
            // missing result and a result of another type reach the exception below.
            IAdministrativeResponse response = null;
            try
            {
                response = (IAdministrativeResponse)closeDay.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
            {
                return response;
            }

            if (EpLogger.Log.IsWarnEnabled)
            {
                EpLogger.Log.WarnFormat("Authorization command has no response. Rising exception.");
            }

            // CloseDay never returns null: callers get either a response or
            // CloseDayFailureException.
            throw new CloseDayFailureException();
        }

        /// <summary>
        /// An empty installments string takes the path that sends a null installments parameter.
        /// </summary>
        public IAuthorisationResponse Authorise(decimal amount)
        {
            return Authorise(amount, string.Empty);
        }

        public IAuthorisationResponse Authorise(decimal amount, string installments)
        {
            EpLogger.Log.Info(
                "Connecting the communicator. Authorizing payment, amount >> " + amount
                + ", installments >> " + installments);
            authorization.AddParameter("AuthorizationType", AuthorizationRequestType.PerformSale);
            authorization.AddParameter("terminalName", "");
            // Converts to integer hundredths by truncating toward zero: 12.345 becomes 1234.5,
            // then 1234. A value whose hundredths exceed the int range throws OverflowException
            // before Execute.
            authorization.AddParameter("amount", (int)(amount * 100));
            authorization.AddParameter("terminalLanguage", "");
            // Null and empty are both sent as null, so the request never carries an empty
            // instalment string.
            if (!string.IsNullOrEmpty(installments))
            {
                authorization.AddParameter("installments", installments);
            }
            else
            {
                authorization.AddParameter("installments", null);
            }

            authorization.Execute();
            IAuthorisationResponse response = null;
            // As in CloseDay, a failed read or cast becomes null and leads to
            // AuthorizationFailureException.
            try
            {
                response = (IAuthorisationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
            {
                return response;
            }

            if (EpLogger.Log.IsWarnEnabled)
            {
                EpLogger.Log.WarnFormat("Authorization command has no response. Rising exception.");
            }

            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Shared by confirm and reject; only the request type differs, and both use the confirm
        /// command with the invoice number as the key.
        /// </summary>
        private IAuthorisationResponse OnTransaction(
            int invoiceNo,
            AuthorizationRequestType requestType)
        {
            EpLogger.Log.Info(
                string.Format(
                "Connecting the communicator. Transaction, invoiceNo >> {0}, " +
                "AuthorizationRequestType >> {1}",
                invoiceNo,
                requestType));
            confirm.AddParameter("AuthorizationType", requestType);
            confirm.AddParameter("terminalName", "");
            confirm.AddParameter("invoiceNumber", invoiceNo);
            confirm.Execute();
            IAuthorisationResponse response = null;
            try
            {
                response = (IAuthorisationResponse)confirm.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
            {
                return response;
            }

            if (EpLogger.Log.IsWarnEnabled)
            {
                EpLogger.Log.WarnFormat("Authorization command has no response. Rising exception.");
            }

            throw new AuthorizationFailureException();
        }

        public IAuthorisationResponse ConfirmTransaction(int invoiceNo)
        {
            return OnTransaction(invoiceNo, AuthorizationRequestType.ConfirmTransaction);
        }

        public IAuthorisationResponse RejectTransaction(int invoiceNo)
        {
            return OnTransaction(invoiceNo, AuthorizationRequestType.RejectTransaction);
        }

        /// <summary>
        /// Uses the sale command with the PerformVoid type; the authorized amount is converted like
        /// a sale amount (10.5 becomes 1050), and the actual amount is sent as 0.
        /// </summary>
        public IAuthorisationResponse Void(int invoiceNo, decimal authorizedAmount)
        {
            EpLogger.Log.Info(
                "Connecting the communicator. Authorizing Void, invoiceNo >> " + invoiceNo
                + ", authorizedAmount >> " + authorizedAmount);
            authorization.AddParameter("AuthorizationType", AuthorizationRequestType.PerformVoid);
            authorization.AddParameter("terminalName", "");
            authorization.AddParameter("invoiceNumber", invoiceNo);
            authorization.AddParameter("authorizedAmount", (int)(authorizedAmount * 100));
            authorization.AddParameter("actualAmount", 0);
            authorization.Execute();
            IAuthorisationResponse response = null;
            try
            {
                response = (IAuthorisationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
            {
                return response;
            }

            if (EpLogger.Log.IsWarnEnabled)
            {
                EpLogger.Log.WarnFormat("Authorization command has no response. Rising exception.");
            }

            throw new AuthorizationFailureException();
        }

        public IAuthorisationResponse Copy(int invoiceNo)
        {
            return OnCopy(invoiceNo);
        }

        /// <summary>
        /// Passes 0, which OnCopy maps to a last-slip reprint instead of a numbered one.
        /// </summary>
        public IAuthorisationResponse CopyLast()
        {
            return OnCopy(0);
        }

        private IAuthorisationResponse OnCopy(int invoiceNo)
        {
            EpLogger.Log.Info(
                "Connecting the communicator. ConfirmTransaction, invoiceNo >> " + invoiceNo);
            // Any invoice number above zero asks for that slip; zero or a negative number asks for
            // the last slip, so Copy(0) behaves like CopyLast.
            prints.AddParameter(
                "AuthorizationType",
                invoiceNo > 0
                    ? AuthorizationRequestType.ReprintSlip
                    : AuthorizationRequestType.ReprintLastSlip);
            prints.AddParameter("terminalName", "");
            // The invoice number is sent even for a last-slip reprint, where it is 0 or negative.
            prints.AddParameter("invoiceNumber", invoiceNo);
            prints.Execute();

            IAuthorisationResponse response = null;
            try
            {
                response = (IAuthorisationResponse)prints.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
            {
                return response;
            }

            // With no usable response, the command status only selects the log text; both branches
            // throw the same AuthorizationFailureException.
            if (prints.ResponseStatus != CommandResponseStatusType.Success)
            {
                if (EpLogger.Log.IsWarnEnabled)
                {
                    EpLogger.Log.WarnFormat("Authorization command has failed. Rising exception.");
                }

                throw new AuthorizationFailureException();
            }

            if (EpLogger.Log.IsWarnEnabled)
            {
                EpLogger.Log.WarnFormat("Authorization command has no response. Rising exception.");
            }

            throw new AuthorizationFailureException();
        }
    }
}
