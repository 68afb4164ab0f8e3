/*
 * Single Modify call that reports its outcome as Errors.
 */
namespace Albeno.Pos.Hosts
{
    interface IPartnersProxyBuyerIdAdapter
    {
        Errors Modify();
    }
}
