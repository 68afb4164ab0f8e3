/*
 * Three-way result, implicitly numbered: Cancel is 0 and so the default value, Ok is 1, Special is
 * 2.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum ThreeStateResultType {
        Cancel,
        Ok,
        Special
    }
}
