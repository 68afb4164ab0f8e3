/*
 * Encodes an 017 pre-authorization: the amount, then the PAN after two empty fields, then the
 * language after one more. The other inherited fields are left out.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class ZalnoDexPreAuthorizeReq: PreAuthorizeReq
    {
        public string Pan { get; set; }

        public override string Encode()
        {
            return string.Format(
                "{0}|017||{1}|||{3}||{2}",
                    TerminalName,
                    Amount,
                    TerminalLanguage,
                    Pan);
        }
    }
}
