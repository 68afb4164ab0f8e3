/*
 * Measurement reply filled by the deserializer. The weight unit status comes from the status
 * character, weight is the reply's five digits divided by 1000, and both prices are their digits
 * divided by 100.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class MeasuringResponse : Response
    {
        private MeasuringStatusType measuringStatus;
        private float weight;
        private float unitPrice;
        private float totalPrice;

        public MeasuringStatusType MeasuringStatus
        {
            get { return measuringStatus; }
            set { measuringStatus = value; }
        }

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
