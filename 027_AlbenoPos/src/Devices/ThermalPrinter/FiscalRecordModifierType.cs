namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Where a fiscal record's price was changed: OnlinePrice (99) for a price that came with an
    /// on-line document, the origin the till's discount checks skip (OriginOff != 99).
    /// </summary>
    internal enum FiscalRecordModifierType
    {
        OnlinePrice = 99
    }
}
