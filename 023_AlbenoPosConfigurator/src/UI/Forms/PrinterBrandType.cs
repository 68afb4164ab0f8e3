namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Places in the configurator's printer model list that Master checks by number: OpenDrawer is
    /// place 9, the model that comboPrinterModel_SelectedIndexChanged shows without a port.
    /// </summary>
    internal enum PrinterBrandType
    {
        OpenDrawer = 9
    }
}
