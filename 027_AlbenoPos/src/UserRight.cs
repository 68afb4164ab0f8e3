namespace Albeno.Pos
{
    /// <summary>
    /// Function codes of the user's rights (the keys of User.Rights, SifraFunkcije of the rights
    /// the host reads at logon).
    /// </summary>
    internal static class UserRight
    {
        /// <summary>
        /// Card balances may be shown and printed (right 21, as the card transaction slip checks).
        /// </summary>
        public const int Balances = 21;
    }
}
