/*
 * Hands ScaleManager a new serializer on each call, one factory method per request kind: unit
 * data, scale data, checksum and status. ScaleManager asks for one per request, so no serializer
 * instance is reused across requests.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class RequestSerializerFactory : IRequestSerializerFactory
    {
        #region IRequestSerializerFactory Members

        public IUnitDataSerializer CreateUnitDataSerializer()
        {
            return new UnitDataSerializer();
        }

        public IScaleDataRequestSerializer CreateScaleDataRequestSerializer()
        {
            return new ScaleDataRequestSerializer();
        }

        public IChecksumRequestSerializer CreateChecksumRequestSerializer()
        {
            return new ChecksumRequestSerializer();
        }

        public IStatusInformationRequestSerializer CreateStatusInformationRequestSerializer()
        {
            return new StatusInformationRequestSerializer();
        }

        #endregion
    }
}
