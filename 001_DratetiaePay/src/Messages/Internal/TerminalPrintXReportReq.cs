/*
 * Encodes an 054 X-report print with the format as its integer value and the host name. Unlike the
 * 053 request, it has no batch number.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class TerminalPrintXReportReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public BatchReportPrintFormat Format { get; set; }
        public string HostName { get; set; }

        public string Encode()
        {
            return string.Format(
                string.Format(
                    "{0}|054|{1}|{2}",
                        TerminalName,
                        (int)Format,
                        HostName));
        }
    }
}
