/*
 * Pairs a scanned text with an optional error message, and is stored per prompt type in
 * RegexRegisterPromptInputCollection.
 */
using System;

namespace Albeno.Pos.UI
{
    internal class RegexRegisterPromptInput
    {        
        internal string Buffer { get; set; }
        internal string Error { get; set; }
    }
}
