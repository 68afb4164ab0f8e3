namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Turns an input string into an InternalCard through GetInternalCard.
    /// </summary>
    internal interface IValidateInternalCard
    {
        InternalCard GetInternalCard(string input);
    }
}
