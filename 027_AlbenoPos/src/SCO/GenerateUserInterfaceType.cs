namespace Albeno.Pos.SCO
{
    /// <summary>
    /// UI generation modes; the combined tax and no-exit mode has its own value, 12.
    /// </summary>
    internal enum GenerateUserInterfaceType
    {
        None = 0,
        Tax = 1,
        NoExitOnPaymentsCollectionFilled = 2,
        TaxAndNoExitOnPaymentsCollectionFilled = 12
    }
}
