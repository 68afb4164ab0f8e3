/*
 * Automatic is 0 and the default; Manual is 1.
 */
namespace Albeno.Pos.Discounts {
    internal enum ApplicationType {
        Automatic,
        Manual,
    }
}
