namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Turns a printer flag parameter object into its string form.
    /// </summary>
    internal interface IPrinterFlagConverter
    {
        string Convert(object parameter);
    }
}
