/*
 * Describes one error by a message or a printer-message index, plus a tag, a type and an offline
 * flag. The two-argument constructor sets the tag to -1. The index-only constructor leaves message
 * null, so Message looks up the text when read.
 */
using System.Collections.Generic;

namespace ESIR_API
{
    public class Errors
    {
        private string message;
        private int ptr;
        private int errorTag;
        private bool lpfrOffLine;
        public Errors(string message, ErrorType errorType, bool lpfrOffLine):this(message, errorType) {
            this.lpfrOffLine = lpfrOffLine;
        }
        public Errors(string message, ErrorType errorType):this(message, -1, errorType)
        {
            
        }
        private ErrorType errorType = ErrorType.General;
        public Errors(int ptr, ErrorType errorType){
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
        /// With no message, an index inside MessagesPrinter.List picks that entry and any other
        /// index is shown as its number, so -1 reads "-1"; setting Message overrides both.
        /// </summary>
        public string Message { get => message == null ? (ptr>=0 && ptr< MessagesPrinter.List.Length?MessagesPrinter.List[ptr].ToString() : ptr.ToString()): message; set => message = value; }
        public int ErrorTag { get => errorTag;}
        public ErrorType ErrorType { get => errorType;}
        public bool LpfrOffLine { get => lpfrOffLine; }
    }
}
