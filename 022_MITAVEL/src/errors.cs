/*
 * Holds one error record with an integer position or a text message, plus a boolean flag, all
 * exposed as read-write properties.
 */
namespace MITAVEL
{
    public class Errors
    {
        private int ptr;
        private bool reset;
        private string message;

        /// <summary>
        /// Leaves Message null and Reset false.
        /// </summary>
        public Errors(int ptr)
        {
            this.Ptr = ptr;
        }
        public Errors(int ptr, bool reset) : this(ptr)
        {
            this.Reset = reset;
        }
        /// <summary>
        /// Leaves Ptr at zero and Reset false.
        /// </summary>
        public Errors(string message)
        {
            this.message = message;
        }
        /// <summary>
        /// Runs the message-only constructor first, then sets the flag.
        /// </summary>
        public Errors(string message, bool reset) : this(message)
        {
            this.Reset = reset;
        }

        public string Message {
            get { return this.message; }
            set { this.message = value; }
        }

        public int Ptr
        {
            get { return this.ptr; }
            set { this.ptr = value; }
        }

        public bool Reset
        {
            get { return this.reset; }
            set { this.reset = value; }
        }
    }
}
