using Dratetia.ePay;

namespace PririDex
{
    /// <summary> 
    /// ePay Class.
    /// </summary> 
    public class Logger : IePayLogger
    {
        /// <summary>
        /// .
        /// </summary>
        /// <param name="l">.</param>
        /// <param name="name">.</param>
        /// <param name="message">.</param>
        /// <param name="e">.</param>
        public void OnLog(LogLevel l, string name, string message, System.Exception e)
        {
            // Passes ePay library log calls to the static Log class, which maps them onto log4net.
            Log.OnLog(l, name, message, e);
        }
    }
}
