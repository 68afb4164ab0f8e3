/*
 * Caller-facing terminal operations: sale (optionally with instalments), void, confirm or reject
 * by invoice number, slip reprints, day closing, state checks and connection control. Amounts are
 * decimals here and are converted to integer hundredths before sending.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public interface ITerminalManager
    {
        IAuthorisationResponse Authorise(decimal amount);
        IAuthorisationResponse Authorise(decimal amount, string installments);
        IAuthorisationResponse Copy(int invoiceNo);
        IAuthorisationResponse CopyLast();
        IAuthorisationResponse ConfirmTransaction(int invoiceNo);
        IAuthorisationResponse RejectTransaction(int invoiceNo);
        IAuthorisationResponse Void(int invoiceNo, decimal authorizedAmount);

        IAdministrativeResponse CloseDay();

        ICheckStateResponse CheckState();

        void Connect();

        void Disconnect();
    }
}
