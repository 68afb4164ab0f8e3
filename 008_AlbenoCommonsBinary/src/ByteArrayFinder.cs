using System;

namespace Albeno.Commons.Binary
{
    /// <summary>
    /// Provides methods to find sub-array within byte array (non-optimized).
    /// </summary>
    public class ByteArrayFinder : IByteArrayFinder
    {
        /// <summary>
        /// Returns the index of first occurrence of searched byte array 
        /// within array to be searched in. Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <returns>Index of occurrence start.</returns>
        public int IndexOf(byte[] searchWithin, byte[] searchFor)
        {
            return IndexOf(searchWithin, searchFor, 0);
        }
        /// <summary>
        /// Returns the index of first occurrence of searched byte array 
        /// within array to be searched in, starting search from specified index. 
        /// Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <param name="startIndex">Index searching is beginned from.</param>
        /// <returns>Index of occurrence start.</returns>
        public int IndexOf(byte[] searchWithin, byte[] searchFor, int startIndex)
        {
            // An empty pattern matches at the start index itself, even if that index is past the
            // end of the array.
            if (searchFor.Length == 0)
                return startIndex;

            // This is a plain scan that tries every start position, so it costs up to
            // searchWithin.Length times searchFor.Length comparisons.
            for (int i = startIndex; i < searchWithin.Length; i++)
            {
                // j walks the pattern and k walks the array. The loop ends only through one of the
                // three checks below.
                for (int j = 0, k = i; ; j++, k++)
                {
                    if (searchFor[j] != searchWithin[k])
                        break;
                    // The check for a full match comes before the end-of-array check, so a match
                    // that ends on the last byte is still found.
                    if (j == searchFor.Length - 1)
                        return i;
                    // When the array runs out before the pattern does, there is no match at i, and
                    // the scan moves on to the next start.
                    if (k == searchWithin.Length - 1)
                        break;
                }
            }

            return -1;
        }
        /// <summary>
        /// Checks whether searched byte array occurs at specified position within the specified array.
        /// Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <param name="position">Position at which to check.</param>
        /// <returns>true, if searched array occurs at specified position; otherwise, false.</returns>
        public bool ContainsAt(byte[] searchWithin, byte[] searchFor, int position)
        {
            if (searchFor.Length > searchWithin.Length)
                return false;
            // A match is only possible when the whole pattern fits inside the array from the given
            // position onward.
            if (searchFor.Length + position > searchWithin.Length)
                return false;

            for (int i = 0; i < searchFor.Length; i++)
            {
                if (searchWithin[i + position] != searchFor[i])
                    return false;
            }

            return true;
        }
    }
}
