/*
 * Generator for the None configuration; it reports type None and always yields the boxed integer
 * 0.
 */
namespace Albeno.Pos.SCO
{
    internal class GeneratePaymentsUserInterfaceNone : IGenerateUserInterface
    {
        public GenerateUserInterfaceType GeneratePaymentsUserInterfaceType
        { get { return GenerateUserInterfaceType.None; } }

        public object ObjectResult
        { get { return 0; } }
    }
}
