/*
 * Pairs the text from a request with a success flag. On success the text is the response body; on
 * failure it is the error message.
 */
namespace Albeno.StartLife
{
    internal class HttpClientResult
    {
        private readonly string result;
        private readonly bool statusOk;

        internal HttpClientResult(string result, bool statusOk)
        {
            this.result = result;
            this.statusOk = statusOk;
        }

        internal HttpClientResult(string result)
        {
            this.result = result;
            statusOk = true;
        }

        internal string Result
        {
            get { return this.result; }
        }

        internal bool StatusOk
        {
            get { return statusOk; }
        }
    }
}
