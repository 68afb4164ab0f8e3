/*
 * Single Execute call that reports its outcome as Errors.
 */
namespace Albeno.Pos.Hosts
{
    internal interface IVoucherManager
    {
        Errors Execute();
    }
}
