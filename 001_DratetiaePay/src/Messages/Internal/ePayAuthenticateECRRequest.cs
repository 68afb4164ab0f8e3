/*
 * Encodes an 041 authentication request as the terminal name, the code and the auth token as
 * given.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class ePayAuthenticateECRRequest: IePayRequest
    {
        public string TerminalName { get; set; }
        public string AuthToken { get; set; }

        public string Encode()
        {
            return string.Format("{0}|041|{1}", TerminalName, AuthToken);
        }
    }
}
