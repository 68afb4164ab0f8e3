/*
 * Two plain property bags with no validation or logic. VoidParameters holds an authorization code,
 * a transaction number, a printer flag and an AuthorizationReponse. CloseDayParameters holds a
 * printer flag, an AuthorizationReponse and a GetHostBatchNumbers switch.
 */
namespace Albeno.Pos.Devices
{
    class VoidParameters
    {
        private string authorizationCode;
        private string transactionNumber;
        private string printerFlag;
        private AuthorizationReponse response;

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

        public string TransactionNumber
        {
            get { return transactionNumber; }
            set { transactionNumber = value; }
        }

        public string PrinterFlag
        {
            get { return printerFlag; }
            set { printerFlag = value; }
        }

        public AuthorizationReponse Response
        {
            get { return response; }
            set { response = value; }
        }
    }

    class CloseDayParameters
    {
        private string printerFlag;
        private AuthorizationReponse response;
        /// <summary>
        /// Stays false until it is set explicitly.
        /// </summary>
        private bool getHostBatchNumbers;

        public string PrinterFlag
        {
            get { return printerFlag; }
            set { printerFlag = value; }
        }

        public AuthorizationReponse Response
        {
            get { return response; }
            set { response = value; }
        }

        public bool GetHostBatchNumbers
        {
            get { return getHostBatchNumbers; }
            set { getHostBatchNumbers = value; }
        }
        
    }
}
