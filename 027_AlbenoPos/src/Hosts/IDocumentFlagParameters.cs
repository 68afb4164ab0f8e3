/*
 * Read-only flag data made of three strings and the integer Fk_St_475.
 */
namespace Albeno.Pos.Hosts
{
    interface IDocumentFlagParameters
    {
        string Data1 { get; }
        string Data2 { get; }
        string Data3 { get; }
        int Fk_St_475 { get; }

    }
}
