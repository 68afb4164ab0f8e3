/*
 * Chooses the refunder from the integer status in Error.Ptr, which DraftStartLifeRequestCommand
 * sets from the service status.
 */
namespace Albeno.Pos.StartLife
{
    class StartLifeAmountRefundFactory
    {
        internal IStartLifeAmountRefunder Create(DraftPropertyItemCollection eRequest, Hosts.Host host)
        {
            // Error must be non-null here; Ptr values other than 2, 3, 4 and 5 fall through to the
            // no-op refunder.
            if (eRequest.Error.Ptr == 2)
            {
                return new StartLifeAmountPartial(eRequest);
            }
            
            if (eRequest.Error.Ptr == 5)
            {
                return new StartLifeAmountOnError(host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.StartLifeIdUsluga));
            }

            if (eRequest.Error.Ptr == 4 || eRequest.Error.Ptr == 3)
            {
                return new StartLifeInfo(eRequest.Error.Message);
            }

            return new StartLifeAmountNull();
        }
    } 
}
