/*
 * Holds an authorization request's amount and instalment count together with its response;
 * PrinterFlag starts as an empty string rather than null.
 */
namespace Albeno.Pos.Devices
{
    internal class AuthorizationParameters
    {
        private string printerFlag = string.Empty;

        #region Public Properties

        public decimal Amount { get; set; }
        public int Installments { get; set; }
        public AuthorizationReponse Response { get; set; }
        public string PrinterFlag { get { return this.printerFlag; } set { this.printerFlag = value; } }

        #endregion
    }
}
