/*
 * Base reply type; a plain ACK or NAK reply is this class itself.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class Response
    {
        protected ResponseStatusType status;

        public ResponseStatusType Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
