/*
 * Declares a single parameterless Initialize operation for internal types.
 */
namespace Albeno.Pos.Configuration
{

    internal interface IInitializable
    {
        void Initialize();
    }
}
