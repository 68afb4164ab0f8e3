namespace Albeno.Pos.Validation
{
    /// <summary>
    /// Takes the control digit as a byte and the weighted sum already calculated.
    /// </summary>
    interface ICheckDigitValidator
    {
        /// <summary>
        /// Validates the specified check.
        /// </summary>
        /// <param name="check">The check.</param>
        /// <param name="sum">The sum.</param>
        bool Validate(byte check, int sum);         
    }
}
