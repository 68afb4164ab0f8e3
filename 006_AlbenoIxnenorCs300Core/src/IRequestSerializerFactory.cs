/*
 * Declares creating the four request serializers: unit data, scale data request, checksum request
 * and status information request.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IRequestSerializerFactory
    {
        IUnitDataSerializer CreateUnitDataSerializer();
        IScaleDataRequestSerializer CreateScaleDataRequestSerializer();
        IChecksumRequestSerializer CreateChecksumRequestSerializer();
        IStatusInformationRequestSerializer CreateStatusInformationRequestSerializer();
    }
}
