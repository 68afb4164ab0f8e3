namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Texts (Strings.List entries) the loyalty button shows once a card is registered: the plain
    /// loyalty caption, or the scan-and-go caption for SuperCard and GarraNor cards (427 and 730,
    /// as the other copy of the same calls, Master.GiftCardAndSelfScanButtons.Repeat.cs, passes them).
    /// </summary>
    internal static class FullState
    {
        public const int LoyaltyUI = 427;
        public const int MScanDialogVelsaRen = 730;
    }
}
