/*
 * Anything needing a setup step before use; TerminalManager implements it.
 */
namespace PririDex
{
    public interface IInitializable
    {
        void Initialize();
    }
}
