// Stand-in for Albeno.Licensing.Provider.Licenser, the licence-server client the till calls at the end of its start
// (UI/Forms/Master.6.cs OnStart); the client is not in the tree. It always refuses: Check answers 0 for every server
// and product, so the till's start stops at its licence message. 027's csproj compiles this file into Albeno.Pos.
namespace Albeno.Licensing.Provider
{
    internal class Licenser
    {
        public enum Product
        {
            POS
        }

        /// <summary>
        /// Asks the licence server for the product's licence; a positive answer would be a granted licence.
        /// </summary>
        public int Check(string server, Product product)
        {
            return 0;
        }
    }
}
