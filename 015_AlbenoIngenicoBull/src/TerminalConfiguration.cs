/*
 * Holds terminal settings. LoginRepeat defaults to 1 and AuthorizationTimeout to 120, while the
 * remaining values start at zero or false.
 */
namespace Albeno.IngenicoBull
{
    public class TerminalConfiguration : ITerminalConfiguration
    {
        private int port;
        private int loginRepeat;
        private int authorizationTimeout;

        public TerminalConfiguration()
        {
            loginRepeat = 1;
            authorizationTimeout = 120;
        }

        public bool RecipientPrintedByTerminal { get; set; }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public int LoginRepeat
        {
            get { return loginRepeat; }
            set { loginRepeat = value; }
        }

        public int AuthorizationTimeout
        {
            get { return authorizationTimeout; }
            set { authorizationTimeout = value; }
        }

        public int AmountExponent { get; set; }

        public uint AmountCurrency { get; set; }

        /// <summary>
        /// Includes only Port, LoginRepeat and AuthorizationTimeout. The printing flag and the
        /// amount settings are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("TerminalConfiguration [Port = {0}, LoginRepeat = {1}, AuthorizationTimeout = {2}]",
                                  Port, LoginRepeat, AuthorizationTimeout);
        }
    }
}
