namespace PririDex
{
    /// <summary>
    /// Represents the ICheckStateResponse interface.
    /// </summary>
    public class CheckStateResponse : ICheckStateResponse
    {
        /// <summary>
        /// .
        /// </summary>
        public bool HasErrorOccured { get; set; }

        /// <summary>
        /// .
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// .
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// .
        /// </summary>
        public int Tag { get; set; }
    }
}
