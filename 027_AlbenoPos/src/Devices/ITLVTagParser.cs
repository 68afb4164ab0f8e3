/*
 * Parsed maps an input string to an output string.
 */
namespace Albeno.Pos.Devices {
    internal interface ITLVTagParser{
        string Parsed(string input);

    }
}
