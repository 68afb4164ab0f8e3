namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Kiosk POS configuration.
    /// </summary>
    public interface IKposConfiguration
    {
        /// <summary>
        /// Gets or sets department code.
        /// </summary>
        int DepartmentCode { get; set; }


        /// <summary>
        /// Gets or sets discount
        /// </summary>
        int DiscountPercent { get; set; }

    }
}
