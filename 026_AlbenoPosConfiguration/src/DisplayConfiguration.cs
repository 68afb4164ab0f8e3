/*
 * Holds one display port number, which stays zero until set.
 */
namespace Albeno.Pos.Configuration
{
    internal class DisplayConfiguration : IDisplayConfiguration
    {
        private int port;

        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }
    }
}
