/*
 * Configuration contract holding one settable integer, the POS number.
 */
namespace PriteRio
{
    public interface IReadPosConfiguration
    {
        int PosNumber { get; set; }
    }
}
