namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Exposes an array of special characters through Specials.
    /// </summary>
    internal interface IPromptOnSpecialList
    {
        char[] Specials { get; }
    }
}
