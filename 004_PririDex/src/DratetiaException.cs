using System;

namespace PririDex
{
    /// <summary>
    /// Root of this library's exception types; the till catches it for any terminal failure.
    /// </summary>
    public class DratetiaException : ApplicationException
    {
        public DratetiaException()
        {
        }

        public DratetiaException(string message) : base(message)
        {
        }

        public DratetiaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
