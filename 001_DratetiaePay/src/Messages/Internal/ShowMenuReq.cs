/*
 * Encodes an 083 show-menu request with title, preselected index, timeout and items in consecutive
 * fields. Items is inserted unchanged, so any pipes it contains become extra fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class ShowMenuReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string Title { get; set; }
        public int PreSelectedIndex { get; set; }
        public int Timeout { get; set; }
        public string Items { get; set; }

        public string Encode()
        {
            return string.Format("{0}|083|{1}|{2}|{3}|{4}",
                    TerminalName,
                    Title,
                    PreSelectedIndex,
                    Timeout,
                    Items);
        }
    }
}
