namespace PririDex
{
    /// <summary>
    /// .
    /// </summary>
    public class TerminalConfiguration : ITerminalConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the TerminalConfiguration class.
        /// </summary>
        public TerminalConfiguration()
        {
            // The default is 120, which ConfirmationCommand treats as seconds.
            this.authorizationTimeout = 120;
        }

        /// <summary>
        /// .
        /// </summary>
        private int authorizationTimeout;

        /// <summary>
        /// .
        /// </summary>
        public int AuthorizationTimeout
        {
            get
            {
                return this.authorizationTimeout;
            }

            set
            {
                this.authorizationTimeout = value;
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <returns>.</returns>
        public override string ToString()
        {
            return string.Format("TerminalConfiguration [AuthorizationTimeout = {0}]", this.AuthorizationTimeout);
        }
    }
}
