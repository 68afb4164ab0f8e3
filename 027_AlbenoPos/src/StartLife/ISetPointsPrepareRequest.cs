/*
 * Declares an empty internal class that has no members or behaviour.
 */
namespace Albeno.Pos.StartLife
{
    class ISetPointsPrepareRequest
    {
    }
}
