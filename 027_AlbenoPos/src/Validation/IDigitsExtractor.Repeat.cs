/*
 * Contract that turns a string into a list of byte digits and separately extracts a single control
 * byte.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Validation {
    interface IDigitsExtractor {
        IList<byte> ExtractArray(String input);

        byte ExtractControl(String input);
    }
}
