/*
 * Lists the authorization kinds Sale, VoidLast, Replenish and Activate, numbered 0 to 3 in that
 * order.
 */
namespace PriteRio
{
    internal enum AuthorizationType
    {
        Sale = 0,
        VoidLast,
        Replenish,
        Activate
    }
}
