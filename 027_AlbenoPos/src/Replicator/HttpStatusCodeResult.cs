/*
 * Wraps an HTTP status and its response text and classifies the outcome for retry handling.
 */
using System.Net;

namespace Albeno.Pos.Replicator
{
    public class HttpStatusCodeResult
    {
        private readonly HttpStatusCode statusCode;
        private readonly string message;
        private bool repeat;
        private bool finished;

        public HttpStatusCodeResult(HttpStatusCode statusCode, string message)
        {
            this.statusCode = statusCode;
            this.message = message;

            ManageResult();
        }

        private void ManageResult()
        {
            // Anything other than 200 OK needs a retry. Finished is set only when the status is
            // also 400 or the lowercased text contains "nepoznat klju". For example, 500 gives
            // Repeater true and Finished false, 400 gives both true, and 200 gives both false.
            repeat = !(statusCode == HttpStatusCode.OK);
            finished = repeat && (message.ToLower().Contains("nepoznat klju") || statusCode == HttpStatusCode.BadRequest);
        }


        public HttpStatusCode StatusCode
        {
            get { return statusCode; }
        }

        public string Message
        {
            get { return message; }
        }

        public bool Repeater
        {
            get { return repeat; }
        }

        public bool Finished
        {
            get { return finished; }
        }
    }
}
