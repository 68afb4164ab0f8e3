/*
 * Contract that reduces a list of bytes, the type IDigitsExtractor.ExtractArray returns, to one
 * Int32 sum.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Validation {
    interface ISumCalculator {
        Int32 Calculate(IList<byte> input);
    }
}
