/*
 * Holds the outcome of an administrative command: response and command type codes, two optional
 * text fields and accumulated card totals.
 */
namespace Albeno.IngenicoBull
{
    public class AdminResponse : IAdministrativeResponse
    {
        public int CommandResponse { get; set; }
       
        public int CommandType { get; set; }
        
        public string OptionalAdministrativeResponseDataField1 { get; set; }
        
        public string OptionalAdministrativeResponseDataField2 { get; set; }
        
        public CardTotals CardTotal { get; set; }
    }
}
