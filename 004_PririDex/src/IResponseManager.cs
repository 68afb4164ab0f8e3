/*
 * Turns one received terminal message into an AuthorisationResult.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public interface IResponseManager
    {
        AuthorisationResult Result();
    }
}
