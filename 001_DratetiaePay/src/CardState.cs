namespace Dratetia.ePay
{
    /// <summary>
    /// Current state of Card.
    /// </summary>
    public enum CardState
    {
        /// <summary>
        /// Cannot determine card state (may not be required for connection type - may also not be known until terminal
        /// has attempted communication with card).
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Unknown is 0, so a default CardState is Unknown.
        /// </summary>
        NotInserted = 1,
        Inserted = 2
    }
}
