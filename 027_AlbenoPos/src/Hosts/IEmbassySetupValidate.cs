/*
 * Single Validate call that reports its outcome as an Errors value.
 */
namespace Albeno.Pos.Hosts
{
    interface IEmbassySetupValidate
    {
        Errors Validate();
    }
}
