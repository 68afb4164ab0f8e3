namespace Albeno.Pos.UI
{
    /// <summary>
    /// Register prompt regex kinds: Default, SuperCard, InternalCard and SeniorCard.
    /// </summary>
    internal enum RegexRegisterPromptType
    {
        Default = 0,
        SuperCard = 1,
        InternalCard = 2,
        SeniorCard = 3
    }
}
