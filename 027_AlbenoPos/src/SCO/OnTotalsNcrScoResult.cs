/*
 * Read-only result holding a raw message byte array plus an error text and error type. The
 * one-argument constructor marks success with an empty error and OnTotalsNcrScoError.Null; the
 * three-argument one records the given failure. The array is stored by reference, so later changes
 * the caller makes to it show through ByteAllMessage.
 */
using System;

namespace Albeno.Pos.SCO
{
    internal class OnTotalsNcrScoResult
    {
        private readonly byte[] byteAllMessage;
        private readonly String error;
        private readonly OnTotalsNcrScoError errorType;

        internal OnTotalsNcrScoResult(byte[] _byteAllMessage)
        {
            this.byteAllMessage = _byteAllMessage;
            this.error = string.Empty;
            this.errorType = OnTotalsNcrScoError.Null;
        }

        internal OnTotalsNcrScoResult(byte[] _byteAllMessage, String _error, OnTotalsNcrScoError _errorType)
        {
            this.byteAllMessage = _byteAllMessage;
            this.error = _error;
            this.errorType = _errorType;
        }

        internal byte[] ByteAllMessage
        { get { return byteAllMessage; } }

        internal string Error
        { get { return error; } }

        internal OnTotalsNcrScoError NcrScoErrorType
        { get { return errorType; } }
    }
}
