using System.Collections.Generic;
namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Base type for all responses
    /// </summary>
    public abstract class ePayResponseBase : IePayResponse
    {
        public string ActualMessage { get; private set; }

        /// <summary>
        /// Contains the raw Fields values that was send by the terminal.
        /// </summary>
        public List<string> ActualMessageFields { get; private set; }

        public bool IsTerminatingMessage { get; private set; }
        public bool IsAsyncMessage { get; private set; }

        /// <summary>
        /// Returns the value at the index - 1. 
        /// IMPORTANT: the indices in the ePayInterface manual start at 1. Index 1 will return the Action (for every message). 
        /// so this function can be called like <example> <c> Response.GetFieldValue(2); </c> </example> to retrieve the TerminalId for example or
        /// <example> <c> Response.GetFieldValue(4); </c> </example> to retrieve the ScreenName for rFrm messages.
        /// If the index is out of range, this function will return null.
        /// </summary>
        public string GetFieldValue(int index)
        {
            // Converts the manual's 1-based index, so GetFieldValue(1) returns
            // ActualMessageFields[0], the action.
            index--;
            if (index < 0 || index > ActualMessageFields.Count - 1)
                return null;
            return ActualMessageFields[index];
        }

        internal ePayResponseBase(bool isTerminating, bool isAsync)
        {
            IsTerminatingMessage = isTerminating;
            IsAsyncMessage = isAsync;
        }

        /// <summary>
        /// Called internally only to Decode the raw data from the ePay terminal.
        /// </summary>
        public void Decode(string msg)
        {
            ActualMessage = msg;
            // Fields are split on '|' with empty entries kept, so each field keeps its fixed
            // position even when blank.
            string[] msgParts = msg.Split(new char[] { '|' });
            ActualMessageFields = new List<string>(msgParts);
            // Fields are stored before DecodeInternal runs, so GetFieldValue works even if
            // decoding throws.
            DecodeInternal(msgParts);
        }

        protected abstract void DecodeInternal(string[] msgParts);
    }
}
