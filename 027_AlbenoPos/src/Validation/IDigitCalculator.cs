namespace Albeno.Pos.Validation
{
    /// <summary>
    /// Maps one digit byte to one byte, so results must fit 0 to 255.
    /// </summary>
    interface IDigitCalculator
    {
        /// <summary>
        /// Calculates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        byte Calculate(byte input);      
    }
}
