/*
 * Encodes a 105 loyalty card read with the language and a numeric card data type. For type 2 this
 * gives 'T1|105|EN|2'.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class LoyaltyCardReadReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public int CardDataType  { get; set; }
        
        public string Encode()
        {
            return $"{TerminalName}|105|{TerminalLanguage}|{CardDataType}";
        }
    }
}
