namespace Albeno.Pos
{
    class Errors
    {
        // Codes the EpSignal server calls (WebService) answer with, the same numbers the SQL server
        // calls (Sql) use: 0 the procedure's success, negative the connection (SqlException 17) or
        // any other failure of the log-on, the rest entries of UI.Strings.List.
        public const int SUCCESS = 0;
        public const int CONNECTION = -1;
        public const int LOGIN = -2;
        public const int KASA_STATUS_ZERO = 15;
        public const int NO_MATCH_FOUND = 70;
        public const int POS_EP_SIGNAL = 75;
        public const int PARAMETERS = 149;
        public const int DS = 152;
        public const int INTERNET_COUNT = 205;

        /// <summary>
        /// Entries of UI.Strings.List that the device drivers name.
        /// </summary>
        internal static class Error
        {
            public const int ERROR_CANT_OPEN_SERIAL_PORT = 20;
        }

        string message;
        int ptr;
        bool reset;

        public Errors()
        {
        }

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
    }
}
