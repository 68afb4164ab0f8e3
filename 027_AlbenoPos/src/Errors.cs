namespace Albeno.Pos
{
    class Errors
    {
        string message;
        int ptr;
        bool reset;

        public Errors(int ptr)
        {
            Ptr = ptr;
        }

        public Errors(int ptr, bool reset)
            : this(ptr)
        {
            Reset = reset;
        }

        /// <summary>
        /// Ptr stays 0 and Reset false, so nulling Message later falls back to entry 0.
        /// </summary>
        public Errors(string message)
        {
            this.message = message;
        }

        public Errors(string message, bool reset)
            : this(message)
        {
            Reset = reset;
        }

        public string Message
        {
            get
            {
                // A non-null own text always wins over Ptr; an index outside UI.Strings.List
                // yields the number itself, so Ptr 9999 gives "9999".
                if (message != null)
                    return message;
                else if (Ptr >= 0 && Ptr < UI.Strings.List.Length)
                    return UI.Strings.List[Ptr];
                else
                    return Ptr.ToString();
            }
            set
            {
                message = value;
            }
        }
        public int Ptr
        {
            get
            {
                return ptr;
            }
            set
            {
                ptr = value;
            }
        }
        public bool Reset
        {
            get
            {
                return reset;
            }
            set
            {
                reset = value;
            }
        }

        /// <summary>
        /// Entries of UI.Strings.List that the device drivers name.
        /// </summary>
        internal static class Error
        {
            public const int ERROR_CANT_OPEN_SERIAL_PORT = 20;
        }
    }
}
