using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    // The fiscalization result of a counter failure, apart from OnLineFiscalizationReceiptCounter.cs:
    // it is a RegisterReceiptResult of the Montenegro fiscalization (device layer), so it joins the build with it.
    partial class OnLineFiscalizationReceiptCounter
    {
        public static RegisterReceiptResult ErrorResult(int receiptCounter)
        {
            return new RegisterReceiptResult()
                {
                    FiscalResult = RegisterReceiptResultType.FiscalizeError,
                    IKOF = string.Empty,
                    JIKR = string.Empty,
                    QR = string.Empty,
                    ERROR = string.Format("GREŠKA PRILIKOM GENERISANJA FISKALNOG BROJA RAČUNA {0} (KONTAKTIRAJTE ADMNINISTRATORA). FISKALIZACIJA NIJE MOGUĆA.", receiptCounter > 0 ? "[BROJ = " + receiptCounter + "]" : string.Empty),
                    PrintReceiptType = PrintReceiptFiscOnLineType.PrintInfo,
                    ExportData = string.Empty
                };
        }
    }
}
