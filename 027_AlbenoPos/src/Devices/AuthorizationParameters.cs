/*
 * Mutable holder for one card authorization's inputs and its result: Amount and Installments start
 * at 0, PrinterFlag at an empty string, and Response stays null until assigned.
 */
namespace Albeno.Pos.Devices
{
    internal class AuthorizationParameters
    {
        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public int Installments
        {
            get { return installments; }
            set { installments = value; }
        }

        public AuthorizationReponse Response
        {
            get { return response; }
            set { response = value; }
        }
        public string PrinterFlag
        {
            get { return printerFlag; }
            set { printerFlag = value; }
        }

        public decimal Amount2
        {
            get { return amount2; }
            set { amount2 = value; }
        }

        private decimal amount = 0;
        private int installments = 0;
        /// <summary>
        /// Null until the caller stores the terminal's converted response here.
        /// </summary>
        private AuthorizationReponse response;
        private string printerFlag = string.Empty;
        private decimal amount2;
    }
}
