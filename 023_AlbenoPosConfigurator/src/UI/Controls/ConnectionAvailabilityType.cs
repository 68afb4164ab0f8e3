namespace Albeno.Pos.Configurator.UI.Controls
{
    /// <summary>
    /// The indicator's image index: 0 none, 1 available, 2 not available.
    /// </summary>
    public enum ConnectionAvailabilityType
    {
        None = 0,
        Available = 1,
        NotAvailable = 2
    }
}
