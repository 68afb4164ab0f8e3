/*
 * Marks types exposing a parameterless Initialize step that returns nothing.
 */
namespace PriteRio
{
    internal interface IInitializable
    {
        void Initialize();
    }
}
