/*
 * Checks text typed into a sub-list input. The factory returns a digit-and-length checker only for
 * a SubListInputBuyerId input, and a checker that never reports an error for any other input. The
 * real checker tests only non-empty buffers with id 20; every other case returns null, meaning no
 * error.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    internal class CheckSubListInput : ICheckSubListInput
    {
        public Errors Validated(String buffer, Int32 id)
        {
            if (!String.IsNullOrEmpty(buffer) && id == 20)
            {
                // Length < 10 allows at most 9 digits, so "123456789" passes and "1234567890" gets
                // the error.
                if (IsDigitsOnly(buffer) && buffer.Length < 10)
                {
                    return null;
                }
                return new Errors("Podatak mora biti numerik, dužine do 9 brojeva.");
            }
            return null;
        }

        private bool IsDigitsOnly(string text)
        {
            foreach (char c in text)
            {
                // Only ASCII '0' to '9' count, so a sign, a space or a non-ASCII digit fails the
                // check.
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }

    internal class CheckSubListInputNull : ICheckSubListInput
    {
        public Errors Validated(String buffer, Int32 id)
        {
            return null;
        }
    }

    internal class CheckSubListInputFactory
    {
        internal ICheckSubListInput Create(IPredefinedListInput predefinedListInput)
        {
            if (predefinedListInput is SubListInputBuyerId)
            {
                return new CheckSubListInput();
            }

            return new CheckSubListInputNull();
        }
    }
}
