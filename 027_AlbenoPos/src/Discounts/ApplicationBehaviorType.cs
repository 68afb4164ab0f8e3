/*
 * AllExceptSpecified is 0 and the default; Specified is 1.
 */
namespace Albeno.Pos.Discounts {
    internal enum ApplicationBehaviorType {
        AllExceptSpecified,
        Specified,
    }
}
