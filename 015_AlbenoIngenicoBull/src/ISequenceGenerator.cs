namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ISequenceGenerator interface is used to uniquely identify
    /// outgoing requests.
    /// </summary>
    internal interface ISequenceGenerator
    {
        /// <summary>
        /// Reads the next sequence number.
        /// </summary>
        /// <returns></returns>
        ushort Next();

        /// <summary>
        /// The last number handed out, read without advancing the sequence.
        /// </summary>
        ushort GetPreviousSequenceNumber { get; }
    }
}
