/*
 * Sends one transaction to the terminal through the static EcrPort API and returns its integer
 * result. Before the call it sets several optional parameter fields to fixed values and subscribes
 * empty handlers to the EcrPort events. After the call it unsubscribes them and stores the
 * parameters back on the adapter.
 */
namespace Albeno.HypercomAsseco
{
    using ECR;

    internal class Communicator : ICommunicator
    {
        public int Send(ITransactionParametersAdapter adapter)
        {
            TransParamsV3 parameters = adapter.Parameters;
            this.AdditionalInitDefaultParameters(parameters);
            this.AddDelegate();
            // LanCommunication selects the TCP call, otherwise the V3 call is used. Both take the
            // parameters by ref, so the value handed back is the one written to the adapter.
            int result = adapter.LanCommunication ? EcrPort.DoTransactionTcp(ref parameters) : EcrPort.DoTransactionV3(ref parameters);
            this.RemoveDelegate();
            adapter.Parameters = parameters;
            return result;
        }

        private void AddDelegate()
        {
            // Removal in RemoveDelegate works with a new delegate instance because delegates for
            // the same target and method compare equal.
            EcrPort.EcrMessageReceived += new EcrPort.EcrMessageHandler(EcrMessageReceived);
            EcrPort.EcrExtendedMessageReceived += EcrExtendedMessageReceived;
            EcrPort.EcrAs24MessageReceived += EcrAs24MessageReceived;
            EcrPort.RawdataEvent += RawdataEvent;
        }

        private void RemoveDelegate()
        {
            EcrPort.EcrMessageReceived -= new EcrPort.EcrMessageHandler(EcrMessageReceived);
            EcrPort.EcrExtendedMessageReceived -= EcrExtendedMessageReceived;
            EcrPort.EcrAs24MessageReceived -= EcrAs24MessageReceived;
            EcrPort.RawdataEvent -= RawdataEvent;
        }

        /// <summary>
        /// The four handlers are empty, so terminal messages raised during the call are received
        /// and discarded.
        /// </summary>
        private void RawdataEvent(EcrPort.DataDirection direction, byte[] rawdata)
        {
        }

        private void EcrAs24MessageReceived(string messageIdentifier, string track2data, string message, string bfoc)
        {
        }

        private void EcrExtendedMessageReceived(string messageIdentifier, string code, string message)
        {
        }

        private void EcrMessageReceived(string messageIdentifier, string message)
        {
        }

        private void AdditionalInitDefaultParameters(TransParamsV3 parameters)
        {
            parameters.InsurancePolicyNumber = string.Empty;
            parameters.LanguageID = "00";
            parameters.CashierId2 = string.Empty;
            parameters.PayServices = string.Empty;
            parameters.TacData = string.Empty;
            parameters.IPReferenceNumber = string.Empty;
            parameters.specificProcessingFlag = string.Empty;
        }
    }
}
