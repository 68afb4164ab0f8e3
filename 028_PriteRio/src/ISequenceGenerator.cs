/*
 * Source of sequence values; each Next call returns a 16-bit unsigned number.
 */
namespace PriteRio
{
    internal interface ISequenceGenerator
    {
        ushort Next();
    }
}
