/*
 * GratisShow returns an int with no input.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGratisService{
        int GratisShow();

    }
}
