namespace Albeno.Pos.Configurator.Devices {
    /// <summary>
    /// Driver errors by name; each value is the Errors number (the index of its text in Strings.List)
    /// that the other drivers give for the same case.
    /// </summary>
    internal enum eMessage {
        Port = 0,
        Printer = 8,
        Preparation = 10,
        Running = 20,
        NotFound = 23,
        PortWrite = 25,
        PortRead = 27,
        Firmware = 28,
        Activity = 30,
        System = 31,
        Unknown = 222
    }
}
