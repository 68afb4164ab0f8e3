/*
 * Error record carrying either explicit text or an index into MessagesPrinter.List, plus a tag, an
 * ErrorType and an offline flag; Message resolves the text when read.
 */
namespace ESIR_API
{
    public class Errors
    {
        private string message;
        private int ptr;
        private int errorTag;
        private ErrorType errorType;
        private bool lpfrOffLine;

        public Errors(string message, ErrorType errorType, bool lpfrOffLine) : this(message, errorType)
        {
            this.lpfrOffLine = lpfrOffLine;
        }

        /// <summary>
        /// Sets the tag to -1 and leaves the index at 0.
        /// </summary>
        public Errors(string message, ErrorType errorType) : this(message, -1, errorType)
        {
        }

        public Errors(int ptr, ErrorType errorType)
        {
            this.ptr = ptr;
            this.errorType = errorType;
        }

        public Errors(string message, int errorTag, ErrorType errorType)
        {
            this.message = message;
            this.errorTag = errorTag;
            this.errorType = errorType;
        }

        /// <summary>
        /// Explicit text wins; otherwise the index picks from MessagesPrinter.List, and an
        /// out-of-range index is returned as digits, e.g. ptr -1 gives "-1". A message constructor
        /// given null therefore falls back to index 0.
        /// </summary>
        public string Message
        {
            get
            {
                if (this.message != null)
                    return message;

                if (ptr < 0 || ptr >= MessagesPrinter.List.Length)
                    return ptr.ToString();
                else
                    return MessagesPrinter.List[ptr];
            }
            set { this.message = value; }
        }

        public int ErrorTag
        {
            get { return this.errorTag; }
        }

        public ErrorType ErrorType
        {
            get { return this.errorType; }
        }

        public bool LpfrOffLine
        {
            get { return this.lpfrOffLine; }
        }
    }
}
