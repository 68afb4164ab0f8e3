namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// LPFR INFO HELPER STATUS
    /// </summary>
    internal class LpfrInfoHelperStatus
    {
        /// <summary>
        /// The info
        /// </summary>
        private string info;

        /// <summary>
        /// The status
        /// </summary>
        private bool status;

        /// <summary>
        /// Initializes a new instance of the <see cref="LpfrInfoHelperStatus" /> class.
        /// </summary>
        /// <param name="info">String</param>
        /// <param name="status">Bool</param>
        internal LpfrInfoHelperStatus(string info, bool status)
        {
            // Holds the display text and a pass flag; both are fixed at construction and exposed
            // read-only.
            this.info = info;
            this.status = status;
        }

        /// <summary>
        /// Gets Status
        /// </summary>
        internal bool Status
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Gets Info
        /// </summary>
        internal string Info
        {
            get
            {
                return this.info;
            }
        }
    }
}
