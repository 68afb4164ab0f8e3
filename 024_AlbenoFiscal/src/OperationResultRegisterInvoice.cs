/*
 * Adds a QR bitmap, Url, IKOF, JIKR, FailedData and ExportData to the shared result, whose IsOK
 * decides success.
 */
namespace Albeno.Fiscal
{
    public class OperationResultRegisterInvoice : OperationResultBase
    {
        public System.Drawing.Bitmap QR { get; set; }
        public string Url { get; set; }
        public string IKOF { get; set; }
        public string JIKR { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }
}
