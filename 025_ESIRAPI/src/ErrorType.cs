/*
 * Error categories numbered consecutively from zero; General is zero, so an ErrorType that is
 * never assigned reads as General.
 */
namespace ESIR_API
{
    public enum ErrorType
    {
        General = 0,
        Printing = 1,
        Fiscalization = 2,
        Sql = 3,
        Drop = 4,
        PinValidation = 5,
        ServiceAuthentication = 6,
        ParameterValidation = 7,
        FiscalizationWarn = 8,
        PFRException = 9,
        WriteDb = 10,
        InvoiceRequest = 11,
        InvoiceRequest_CIS_NOT_READY_YET = 12,
        FDE = 13,
        BadRequest = 14,
        NoServiceResponse = 15,
        DBInsert = 16
    }
}
