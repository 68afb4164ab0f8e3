/*
 * Turns a ResponseType into either a normal return or an exception, so a command stops before it
 * reads a reply from a failed call.
 */
namespace Albeno.HypercomAsseco
{
    internal class ResponseValidator : IResponseValidator
    {
        public void Validate(ResponseType response)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Albeno.HypercomAsseco.ResponseValidator.Validate Returning response ===> {0}.", response);
            }

            if (response == ResponseType.Success)
            {
                return;
            }

            // TimeOut and TerminalUnresponsive share one exception type, so callers can catch
            // no-answer cases apart from other failures.
            if (response == ResponseType.TimeOut || response == ResponseType.TerminalUnresponsive)
            {
                throw new PosTerminalTimeoutException("Timeout response has been received from the terminal.");
            }

            // Any other value, e.g. InvalidCard, gives a PosTerminalException whose message names
            // it.
            throw new PosTerminalException(string.Format("{0} response has been received from the terminal.", response));
        }
    }
}
