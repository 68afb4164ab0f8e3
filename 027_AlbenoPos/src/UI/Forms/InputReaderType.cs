namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Input reader targets: BasketID at 0 or CardNumber at 1.
    /// </summary>
    internal enum InputReaderType
    {
        BasketID = 0, 
        CardNumber = 1
    }
}
