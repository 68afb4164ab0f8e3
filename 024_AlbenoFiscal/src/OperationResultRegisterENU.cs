/*
 * Adds TCRCode, FailedData and ExportData strings to the shared result; success still comes from
 * the base IsOK.
 */
namespace Albeno.Fiscal
{
    public class OperationResultRegisterENU : OperationResultBase
    {
        public string TCRCode { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }
}
