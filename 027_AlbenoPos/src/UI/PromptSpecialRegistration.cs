namespace Albeno.Pos.UI
{
    /// <summary>
    /// Registration prompt answers; Yes is 0, so it is the default value.
    /// </summary>
    internal enum PromptSpecialRegistration
    {
        Yes = 0,
        No = 1, 
        Skip = 2,
    }
}
