/*
 * Public measurement result: weight and prices copied from a MeasuringResponse by
 * ScaleDataAdapter, without the weight unit status or the reply status.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    public class ScaleData
    {
        private float weight;
        private float unitPrice;
        private float totalPrice;

        public float Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public float UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; }
        }

        public float TotalPrice
        {
            get { return totalPrice; }
            set { totalPrice = value; }
        }
    }
}
