namespace Albeno.Pos.Devices
{
    // Kept apart from OnLineFiscalize.cs (the Montenegro on-line fiscalization, device layer): the receipt counter reads these keys.
    internal class PosConfigurationSetupFlags
    {
        internal static string C_GET_DEPOSIT = "e.deposit";
        internal static string C_GET_RECONFIG = "e.reconfig";
        internal static string C_GET_SDCType = "e.SDCType";
        internal static string C_GET_RECEIPT_COUNT_RESET_YEAR = "e.receiptcountResetYear";
        internal static string POS_CONFIGURATION_E_RECEIPT_COUNTER = "e.receiptcount";
    }
}
