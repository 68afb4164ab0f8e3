/*
 * The result of a terminal operation as returned to callers of ITerminalManager, with the same
 * named transaction, card, terminal and batch fields as ITransactionParametersAdapter. TOTALV3s
 * has no setter, so implementers fill it through SetTotalsV3, which takes TotalV3 items while the
 * list holds GetTotalsV3 items.
 */
namespace Albeno.HypercomAsseco
{
    using System.Collections.Generic;
    using ECR;

    public interface IAuthorisationResponse
    {
        string TransactionNumber { get; set; }

        string AuthorizationCode { get; set; }

        string CardType { get; set; }

        string CardNumber { get; set; }

        string TransactionDate { get; set; }

        string TransactionTime { get; set; }

        string TidNumber { get; set; }

        string MidNumber { get; set; }

        string CompanyName { get; set; }

        string BatchNumber { get; set; }

        string EmvData { get; set; }

        string RetrievalReferenceNumber { get; set; }

        string TransactionFlag { get; set; }

        string FullResponseCode { get; set; }

        string SignatureLine { get; set; }

        string InstallmentsNumber { get; set; }

        long TransactionAmount1 { get; set; }

        int CashAmount { get; set; }

        List<GetTotalsV3> TOTALV3s { get; }

        void SetTotalsV3(List<TotalV3> totals);
    }
}
