/*
 * Terminal settings; the factory passes this timeout to every command.
 */
namespace PririDex
{
    public interface ITerminalConfiguration
    {
        int AuthorizationTimeout { get; set; }
    }
}
