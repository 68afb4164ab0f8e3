/*
 * Carries the terminal settings. Port is the serial port number that Communicator opens, and
 * AuthorizationTimeout is the reply wait in seconds, which AuthorizationCommand multiplies by
 * 1000. LoginRepeat defaults to 1.
 */
namespace PriteRio
{
    public class TerminalConfiguration : ITerminalConfiguration
    {
        private int port;
        private int loginRepeat;
        private int authorizationTimeout;

        public bool RecipientPrintedByTerminal
        {
            get;
            set;
        }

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

        public TerminalConfiguration()
        {
            loginRepeat = 1;
        }

        public override string ToString()
        {
            // This text appears in the factory's creation log message.
            return string.Format("TerminalConfiguration [Port = {0}, LoginRepeat = {1}, AuthorizationTimeout = {2}]", Port, LoginRepeat, AuthorizationTimeout);
        }
    }
}
