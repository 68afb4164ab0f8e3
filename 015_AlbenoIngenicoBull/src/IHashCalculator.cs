namespace Albeno.IngenicoBull
{
    /// <summary>
    /// IHashCalculator interface performs hash function calculation
    /// over a given string.
    /// </summary>
    internal interface IHashCalculator
    {
        /// <summary>
        /// Calculates hash from the input.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        string Calculate(string input);
    }
}
