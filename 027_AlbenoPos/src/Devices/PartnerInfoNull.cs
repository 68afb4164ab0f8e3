namespace Albeno.Pos.Devices
{
    using Albeno.Pos.UI.Forms;

    /// <summary>
    /// Informacije o partneru na fiskalnom racunu.
    /// </summary>
    internal class PartnerInfoNull : IPartnerInfoOnDocument
    {
        /// <summary>
        /// Always returns null, so no partner data is printed.
        /// </summary>
        public PartnerInfo Get()
        {
            return null;
        }
    }
}
