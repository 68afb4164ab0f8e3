namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Validates a text string and returns true or false.
    /// </summary>
    public interface ITextValidator
    {
        bool Validate(string text);
    }
}
