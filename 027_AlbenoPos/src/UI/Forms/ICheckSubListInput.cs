namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Validates a sub-list input buffer for a given id and returns Errors.
    /// </summary>
    internal interface ICheckSubListInput
    {
        Errors Validated(string buffer, int id);
    }
}
