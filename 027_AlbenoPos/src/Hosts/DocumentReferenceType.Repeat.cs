/*
 * Kind of document reference, where None is 0 and so is the enum's default value.
 */
namespace Albeno.Pos.Hosts
{
    enum DocumentReferenceType
    {
        None = 0,
        ReferenceInfoFiscalization = 7690,
    }
}
