/*
 * Declares converting a MeasuringResponse into ScaleData.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IScaleDataAdapter
    {
        ScaleData Get(MeasuringResponse response);
    }
}
