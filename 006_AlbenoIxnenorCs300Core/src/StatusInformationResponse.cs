/*
 * Status record reply; Error is the mapped code from its bytes 4–5.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class StatusInformationResponse : Response
    {
        private ErrorType error;

        public ErrorType Error
        {
            get { return error; }
            set { error = value; }
        }
    }
}
