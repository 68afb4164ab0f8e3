/*
 * Sends receipts (with ReceiptsStatistics) and deposits, each returning Errors, and appends data
 * of a chosen OnLineFiscalizeAppendDataType into a caller's byte builder using an IFormatter.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.UI.Forms;
    using Albeno.Pos.Devices.ThermalPrinter;
    using System.Windows.Forms;

    internal interface IOnLineFiscalize: IOnMessageReceivedInform
    {
        /// <summary>
        /// Declared again over the inherited event; a single public event in an implementing class
        /// satisfies both declarations.
        /// </summary>
        event OnMessageReceivedHandler OnMessageReceived;

        Errors SendReceipt(FiscalReceipt fiscalReceipt, ReceiptsStatistics opens);
        void AppendData(IByteArrayBuilder builder, OnLineFiscalizeAppendDataType appendDataType, IFormatter formatter);

        Errors SendDeposit(decimal deposit, bool allowZero);

    }
}
