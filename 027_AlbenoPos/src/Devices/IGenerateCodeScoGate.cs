/*
 * Generate produces a string code with no input, so any state it needs lives in the
 * implementation.
 */
namespace Albeno.Pos.Devices {
    internal interface IGenerateCodeScoGate {
        string Generate();
    }
}
