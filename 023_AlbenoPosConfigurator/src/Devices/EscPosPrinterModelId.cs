namespace Albeno.Pos.Configurator.Devices {
    /// <summary>
    /// The model byte an ESC/POS printer answers to GS I 1; Undefined until it answers.
    /// </summary>
    internal enum EscPosPrinterModelId {
        Undefined = -1,
        Unknown = 0,
        Ncr7199 = 25,
        BirchCPQ3 = 32,
        BirchA530 = 99
    }
}
