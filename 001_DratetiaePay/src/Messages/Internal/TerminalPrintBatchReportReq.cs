/*
 * Encodes an 053 batch report print request. It carries the format as its integer value, the host
 * name, and a batch number that is left empty when null.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class TerminalPrintBatchReportReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public BatchReportPrintFormat Format { get; set; }
        public string HostName { get; set; }
        public int? BatchNumber { get; set; }

        public string Encode()
        {
            return string.Format(
                    string.Format(
                        "{0}|053|{1}|{2}|{3}",
                            TerminalName,
                            (int)Format,
                            HostName, 
                            BatchNumber));
        }
    }
}
