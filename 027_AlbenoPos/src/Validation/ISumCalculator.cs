/*
 * Declares the same contract; its int result is the sum type ICheckDigitValidator.Validate
 * accepts.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Validation
{
    interface ISumCalculator
    {
        int Calculate(IList<byte> input);
    }
}
