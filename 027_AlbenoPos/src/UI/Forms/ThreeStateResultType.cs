/*
 * Declares the same three-way result; Cancel, as 0, is what an unset field of this type holds.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum ThreeStateResultType
    {
        Cancel, 
        Ok,
        Special
    }
}
