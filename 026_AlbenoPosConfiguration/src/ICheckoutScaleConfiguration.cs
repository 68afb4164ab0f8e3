namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Checkout scale properties.
    /// </summary>
    public interface ICheckoutScaleConfiguration
    {
        /// <summary>
        /// Gets or sets checkout scale model.
        /// </summary>
        CheckoutScaleModelType Model { get; set; }

        /// <summary>
        /// Gets or sets checkout scale port.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets bool checkout scale weighing scale.
        /// </summary>
        bool CheckoutScaleWeighingScale { get; set; }
   }
}
