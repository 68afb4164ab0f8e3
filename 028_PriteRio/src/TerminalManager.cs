/*
 * Exposes the terminal operations (authorize, void last and close day) on top of one shared
 * AuthorizationCommand. Each operation writes all eight request parameters and takes a fresh
 * number from the sequence generator. It then runs the command, which blocks until the exchange
 * ends, and maps the command's status to a return value or an exception. Because the command keeps
 * one parameter table and one result, operations must run one at a time, and Initialize must run
 * before any of them.
 */
using System;

namespace PriteRio
{
    internal class TerminalManager : ITerminalManager, IInitializable
    {
        private readonly ICommunicator communicator;
        private readonly ISequenceGenerator sequenceGenerator;
        private readonly ICommand authorization;
        private readonly IReadPosConfiguration posConfiguration;

        public TerminalManager(ICommunicator communicator, ISequenceGenerator sequenceGenerator, ICommand authorization, IReadPosConfiguration posConfiguration)
        {
            this.communicator = communicator;
            this.sequenceGenerator = sequenceGenerator;           
            this.authorization = authorization;
            this.posConfiguration = posConfiguration;
        }

        /// <summary>
        /// Subscribes the shared command to the communicator's replies; without this step every
        /// exchange ends as Timeout.
        /// </summary>
        public void Initialize()
        {
            Logger.Log.Info("Initializing TerminalManager.");
            
            authorization.Initialize();
        }

        public void Connect()
        {
            Logger.Log.Info("Connecting the communicator.");
            communicator.Connect();            
        }

        public void Disconnect()
        {
            Logger.Log.Info("Disconnecting the communicator.");
            communicator.Disconnect();
        }

        /// <summary>
        /// Sends an end-of-day request with zero amounts. Any status other than Success throws:
        /// AuthorizationFailureException carrying the response when the terminal replied, otherwise
        /// CloseDayFailureException, which also covers timeouts.
        /// </summary>
        public IAuthorizationResponse CloseDay()
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Closing day :" + DateTime.Now.ToString());
            }

            authorization.AddParameter(AuthorizationCommand.ParameterEcrNumber, posConfiguration.PosNumber);
            // Every call uses up a sequence number, even if the exchange later fails.
            authorization.AddParameter(AuthorizationCommand.ParameterEcrtranno, sequenceGenerator.Next());
            authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationType, PosEcrBankSoftTransactionType.EndOfDay);
            // Passed as a decimal because Execute unboxes the amount as decimal; a plain integer 0
            // would fail that cast.
            authorization.AddParameter(AuthorizationCommand.ParameterAmount, 0m);
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentNo, 0);
            authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationCode, " ");
            authorization.AddParameter(AuthorizationCommand.ParameterProcessId, 0);
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentAmount, 0m);
            // Blocks until a reply, the 3-second ACK timer or the configured timeout ends the
            // exchange.
            authorization.Execute();

            // The as cast yields null when no response object was produced, as after a timeout or
            // an unknown reply.
            IAuthorizationResponse response = authorization.ResponseValue as IAuthorizationResponse;

            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
            {
                if (response != null)
                {
                    Logger.Log.Warn("CloseDay command has failed. Rising exception.");
                    throw new AuthorizationFailureException("Authorization command has failed. Rising exception with response value.", response);
                }
                else
                {
                    Logger.Log.Warn("CloseDay command has failed. Rising exception.");
                    throw new CloseDayFailureException();
                }
            }            
            return response;
        }

        /// <summary>
        /// Single payment: zero installments and a zero installment amount.
        /// </summary>
        public IAuthorizationResponse Authorize(decimal amount)
        {
            return Authorize(amount, 0, 0);
        }

        /// <summary>
        /// Amounts are decimals that Execute converts to hundredths, so 25.50 is sent as 2550. A
        /// Timeout status throws AuthorizationFailureException without a response, a rejection
        /// throws it with the response, and success returns the response.
        /// </summary>
        public IAuthorizationResponse Authorize(decimal amount, int installments, decimal installmentAmount)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Authorizing payment, amount = {0}, installments = {1}", amount, installments);
            }
            
            authorization.AddParameter(AuthorizationCommand.ParameterEcrNumber, posConfiguration.PosNumber);
            authorization.AddParameter(AuthorizationCommand.ParameterEcrtranno, sequenceGenerator.Next());
            authorization.AddParameter(AuthorizationCommand.ParameterAmount, amount);
            // Installment counts of 0 and 1 both count as a single sale; only 2 or more select the
            // installment sale type.
            if (installments > 1)
            {
                authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationType, PosEcrBankSoftTransactionType.InstallmentSale);
            }
            else
            {
                authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationType, PosEcrBankSoftTransactionType.Sales);
            }
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentNo, installments);
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentAmount, installmentAmount);
            authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationCode, " ");
            authorization.AddParameter(AuthorizationCommand.ParameterProcessId, 0);

            authorization.Execute();

            IAuthorizationResponse response = authorization.ResponseValue as IAuthorizationResponse;

            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
            {
                // Checked first, so a timeout is always reported without any response value.
                if (authorization.ResponseStatus == CommandResponseStatusType.Timeout)
                {
                    Logger.Log.Warn("Authorization command timeout. Rising exception.");

                    throw new AuthorizationFailureException("Authorization command timeout. Rising exception.");
                }
                else if (response != null)
                {
                    Logger.Log.Warn("Authorization command has failed. Rising exception.");
                    throw new AuthorizationFailureException("Authorization command has failed. Rising exception with response value.", response);
                }
                else
                {
                    Logger.Log.Warn("Authorization command has failed. Rising exception.");
                    throw new AuthorizationFailureException();
                }
            }
            return response;
        }

        /// <summary>
        /// Voids using the given authorization code, and sends the transaction number as the
        /// process id.
        /// </summary>
        public IAuthorizationResponse VoidLast(string authorizationCode, string transactionNumber)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Authorizing last void, authorizationCode = {0}, transactionNumber = {1}", authorizationCode, transactionNumber);
            }
            int processId = 0;
            try
            {
                // A null, non-numeric or out-of-range transactionNumber falls back to process id 0
                // instead of failing; for example, "00123" gives 123.
                processId = int.Parse(transactionNumber);                
            }
            catch
            {
                processId = 0;
            }
 
            authorization.AddParameter(AuthorizationCommand.ParameterEcrNumber, posConfiguration.PosNumber);
            authorization.AddParameter(AuthorizationCommand.ParameterEcrtranno, sequenceGenerator.Next());
            authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationType, PosEcrBankSoftTransactionType.Void);
            authorization.AddParameter(AuthorizationCommand.ParameterAmount, 0m);
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentNo, 0);
            authorization.AddParameter(AuthorizationCommand.ParameterAuthorizationCode, authorizationCode);
            authorization.AddParameter(AuthorizationCommand.ParameterProcessId, processId);
            authorization.AddParameter(AuthorizationCommand.ParameterInstallmentAmount, 0m);

            authorization.Execute();

            IAuthorizationResponse response = authorization.ResponseValue as IAuthorizationResponse;

            // Unlike Authorize, this does not single out timeouts: a failure with no response
            // throws the plain AuthorizationFailureException.
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
            {
                if (response != null)
                {
                    Logger.Log.Warn("Authorization command has failed. Rising exception.");
                    throw new AuthorizationFailureException("Authorization command has failed. Rising exception with response value.", response);
                }
                else
                {
                    Logger.Log.Warn("Authorization command has failed. Rising exception.");
                    throw new AuthorizationFailureException();
                }
            }
            return response;
        }



    }
}
