namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Takes an error message string, and DoSomething returns a boolean outcome.
    /// </summary>
    internal interface ICommandErrorResponseValidator
    {
        bool DoSomething(string errorMessage);
    }
}
