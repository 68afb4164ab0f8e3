namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Exposes the fiscalization service path as a single string property.
    /// </summary>
    internal interface IFiscalizationServicePathConfigValidator
    {
        string FiscalizationServicePath { get; }
    }
}
