/*
 * Chooses the payments user-interface generator from an integer configuration cast to
 * GenerateUserInterfaceType. None gives a generator whose result is 0. Tax and every other value
 * build a tax generator: the BasketWpos variant when obj is a BasketWpos, otherwise one built from
 * obj cast to Draft.
 */
namespace Albeno.Pos.SCO
{
    internal class GeneratePaymentsUserInterface
    {
        internal static IGenerateUserInterface GetGeneratePaymentsUserInterface(object obj, int staticItemsConfiguration)
        {
            GenerateUserInterfaceType generateUserInterfaceType = (GenerateUserInterfaceType)staticItemsConfiguration;

            switch (generateUserInterfaceType)
            {
                case GenerateUserInterfaceType.None: return new GeneratePaymentsUserInterfaceNone();
                case GenerateUserInterfaceType.Tax:
                default:
                        if (obj is BasketWpos)
                        {
                            return new GeneratePaymentsUserInterfaceTaxWpos(generateUserInterfaceType, (BasketWpos)obj);
                        }
                        else
                        {
                            return new GeneratePaymentsUserInterfaceTax(generateUserInterfaceType, (Draft)obj);
                        }
            }

        }
    }
}
