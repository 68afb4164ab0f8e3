namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Codes Fp550mk_V2 answers with for the calls this printer does not do: entries of
    /// UI.Strings.List, the same numbers Fp550mk writes out as literals.
    /// </summary>
    internal static class INCorrectImplementations
    {
        /// <summary>Deleting a receipt item is refused ("Fiscal printer didn’t perform necessary command").</summary>
        public const int ChangingItemOnFiscalNotPossible = 31;
        /// <summary>Cancel is not done on this printer.</summary>
        public const int ErrorExplyciteNotImplemented = 222;
    }
}
