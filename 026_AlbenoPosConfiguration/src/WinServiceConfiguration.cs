/*
 * Holds the WinService host address and port as given; they start as null and 0.
 */
namespace Albeno.Pos.Configuration
{
    internal class WinServiceConfiguration :IWinServiceConfiguration
    {
        private int port;
        private string ipHost;

        public int Port
        {
            get { return (this.port ); }
            set { this.port = value; }
        }

        public string Iphost
        {
            get { return( this.ipHost); }
            set { this.ipHost = value; }
        }
    }
}
