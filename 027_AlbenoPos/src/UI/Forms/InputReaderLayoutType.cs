namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Only the MScan layout is defined.
    /// </summary>
    internal enum InputReaderLayoutType
    { 
        MScan = 0
    }
}
