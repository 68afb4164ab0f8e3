namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Results of a ProfitApp dialog: None, ProfitApp or ProfitAppCancel, numbered 0 to 2.
    /// </summary>
    internal enum ProfitAppDialogResult
    {
        None = 0,
        ProfitApp = 1,
        ProfitAppCancel = 2
    }
}
