namespace Albeno.Commons.Binary
{
    /// <summary>
    /// Provides methods to find sub-array within byte array.
    /// </summary>
    public interface IByteArrayFinder
    {
        /// <summary>
        /// Returns the index of first occurrence of searched byte array 
        /// within array to be searched in. Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <returns>Index of occurrence start.</returns>
        int IndexOf(byte[] searchWithin, byte[] searchFor);
        /// <summary>
        /// Returns the index of first occurrence of searched byte array 
        /// within array to be searched in, starting search from specified index. 
        /// Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <param name="startIndex">Index searching is beginned from.</param>
        /// <returns>Index of occurrence start.</returns>
        int IndexOf(byte[] searchWithin, byte[] searchFor, int startIndex);
        /// <summary>
        /// Checks whether searched byte array occurs at specified position within the specified array.
        /// Indexing begins from 0.
        /// </summary>
        /// <param name="searchWithin">Array to be searched in.</param>
        /// <param name="searchFor">Array to be searched for.</param>
        /// <param name="position">Position at which to check.</param>
        /// <returns>true, if searched array occurs at specified position; otherwise, false.</returns>
        bool ContainsAt(byte[] searchWithin, byte[] searchFor, int position);
    }
}
