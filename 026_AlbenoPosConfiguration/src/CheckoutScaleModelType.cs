namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Possible checkout scale models.
    /// </summary>
    public enum CheckoutScaleModelType
    {
        /// <summary>
        /// Only one model exists, so the default value is always this model.
        /// </summary>
        BizerbaCs300
    }
}
