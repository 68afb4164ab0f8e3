/*
 * Read-only configuration exposing the InstanceBO and DestinationComputerName strings.
 */
namespace Albeno.Pos.Hosts
{
    interface IDallaNiaConfiguration
    {
        string InstanceBO { get; }
        string DestinationComputerName { get; }
    }
}
