/*
 * Copies the weight and both prices of a measurement reply into a new public ScaleData; nothing is
 * converted or checked.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ScaleDataAdapter : IScaleDataAdapter
    {
        #region IScaleDataAdapter Members

        public ScaleData Get(MeasuringResponse response)
        {
            var scaleData = new ScaleData();

            scaleData.UnitPrice = response.UnitPrice;
            scaleData.Weight = response.Weight;
            scaleData.TotalPrice = response.TotalPrice;

            return scaleData;
        }

        #endregion
    }
}
