/*
 * Contract that reports, as a Boolean, whether an input string is valid.
 */
using System;

namespace Albeno.Pos.Validation {
    interface IStringValidator {
        Boolean Validate(String input);
    }
}
