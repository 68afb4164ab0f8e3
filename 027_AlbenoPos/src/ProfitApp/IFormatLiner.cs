namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Formats text lines by centring one string or laying out left, or left and right, parts.
    /// </summary>
    internal interface IFormatLiner
    {
        string Center(string input);
        string FormatLine(string left);
        string FormatLine(string left, string right);
    }
}
