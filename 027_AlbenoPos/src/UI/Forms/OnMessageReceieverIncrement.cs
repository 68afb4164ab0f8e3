/*
 * Joins incoming text chunks into one message and tracks whether the latest chunk ends it. A chunk
 * ends the message when it contains "SF:" or "S:" and ends with a carriage return. MessageEnd also
 * needs more than one chunk since the last reset, so a single terminating chunk does not count as
 * complete.
 */
using System;
namespace Albeno.Pos.UI.Forms
{
    class OnMessageReceieverIncrement
    {
        private string split = "\n\r";
        private string message = string.Empty;
        private bool messageEnd = false;
        private int cntr = 0;

        internal void OnAppend(string parser)
        {
            // Cleared on every append, so MessageEnd only reflects the most recent chunk.
            messageEnd = false;
            message = message + parser;
            cntr += 1;
            if (parser.Contains("SF:") || parser.Contains("S:"))
            {
                if (parser.EndsWith("\r"))
                {
                    messageEnd = true;
                }
            }
        }
        internal void OnReset()
        {
            message = string.Empty;
            messageEnd = false;
            cntr = 0;
        }

        /// <summary>
        /// Clears the buffer only when the chunk holds one of the markers, whether or not it ends
        /// with a carriage return.
        /// </summary>
        internal void OnResetEndsWith(string parser)
        {
            if (parser.Contains("SF:") || parser.Contains("S:"))
            {
                message = string.Empty;
                messageEnd = false;
                cntr = 0;
            }
        }

        public string Message
        {
            get { return message; }
        }

        public bool MessageEnd
        {
            get
            {
                // Example: appending "abc" and then "S:12\r" gives a count of 2 and returns true.
                // Appending only "S:12\r" after a reset returns false.
                return this.messageEnd & cntr > 1;
            }
        }
    }
}
