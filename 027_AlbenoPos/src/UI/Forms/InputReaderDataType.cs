namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Input reader data kinds: Boolean, String, Integer and Long, numbered 1 to 4.
    /// </summary>
    internal enum InputReaderDataType
    {
        Boolean = 1, 
        String = 2, 
        Integer = 3, 
        Long = 4
    }
}
