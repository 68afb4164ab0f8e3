namespace ESIR_API.Print
{
    /// <summary>
    /// Printer messages as indexes into MessagesPrinter.List (14: printer initialisation error).
    /// </summary>
    internal enum PrintMessages
    {
        OK = 0,
        ERR_MSG_PRINTER_NOT_STARTED = 14
    }
}
