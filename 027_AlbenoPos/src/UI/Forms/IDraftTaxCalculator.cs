namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The tax of a draft's items (on the basket's or on the draft's prices), handed to the advance
    /// payments dialog through IAdvanceFiscalManager.Manage.
    /// </summary>
    internal interface IDraftTaxCalculator
    {
    }
}
