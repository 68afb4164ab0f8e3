/*
 * Read-write terminal settings: name, port, installments flag, retry count, timeout, cashier
 * login, printer choice and LAN flag, as consumed by IPosTerminalFactory.Create.
 */
namespace Albeno.Pos.Devices {
    internal interface IPosTerminalConfiguration {

        string Name { get; set; }
        int Port { get; set; }
        bool InstallmentsCapability { get; set; }
        int LoginRepeat { get; set; }
        int TransactionTimeout { get; set; }
        string CashierId { get; set; }
        string CashierPassword { get; set; }
        string PrintToPrinter { get; set; }
        bool LanCommunication { get; set; }
    }
}
