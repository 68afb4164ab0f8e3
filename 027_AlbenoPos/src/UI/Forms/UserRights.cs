namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Numbers of the clerk's rights, the keys of User.Rights (a SortedList keyed by int).
    /// </summary>
    internal static class UserRights
    {
        /// <summary>
        /// The clerk may type a card's track by hand.
        /// </summary>
        public const int ManualCardReading = 21;
    }
}
