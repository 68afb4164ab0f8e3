namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Turns an installments parameter object into the string the adapter stores.
    /// </summary>
    internal interface IInstallmentsNumberConverter
    {
        string Convert(object number);
    }
}
