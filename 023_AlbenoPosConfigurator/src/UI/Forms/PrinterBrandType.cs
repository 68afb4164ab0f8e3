namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// The printer model list's places that Master checks. The drawer-only printer is not in the
    /// configurator's list, so it stands at -1, the place of no selection.
    /// </summary>
    internal enum PrinterBrandType
    {
        OpenDrawer = -1
    }
}
