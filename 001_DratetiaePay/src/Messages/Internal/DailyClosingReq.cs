/*
 * Encodes a daily closing request as just the terminal name and code 051.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class DailyClosingReq: IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return string.Format("{0}|051", TerminalName);
        }
    }
}
