/*
 * Three outcome states for a command: success, rejection or timeout.
 */
namespace Albeno.HypercomAsseco
{
    enum CommandResponseStatusType
    {
        Success,
        Rejected,
        Timeout
    };
}
