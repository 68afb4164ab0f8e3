/*
 * Contract that checks a byte check digit against an Int32 sum and returns whether it passes.
 */
using System;

namespace Albeno.Pos.Validation {
    interface ICheckDigitValidator {
        bool Validate(byte check, Int32 sum);
    }
}
