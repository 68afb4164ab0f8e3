/*
 * Encodes an 082 show-screen request with screen name, Langugage, timeout, commands and field
 * values in consecutive fields. Commands and field values are inserted unchanged, so any pipes
 * inside them become field breaks.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class ShowScreenReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string ScreenName { get; set; }
        public string Langugage { get; set; }
        public int Timeout { get; set; }
        public string Commands { get; set; }
        public string FieldValues { get; set; }

        public string Encode()
        {
           return string.Format("{0}|082|{1}|{2}|{3}|{4}|{5}",
                TerminalName,
                ScreenName,
                Langugage,
                Timeout,
                Commands,
                FieldValues
                );
        }
    }
}
