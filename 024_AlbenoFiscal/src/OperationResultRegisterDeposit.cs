/*
 * Adds FCDC, FailedData and ExportData strings to the shared result; success still comes from the
 * base IsOK.
 */
namespace Albeno.Fiscal
{
    public class OperationResultRegisterDeposit : OperationResultBase
    {
        public string FCDC { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }
}
