/*
 * Declares creating one command object each for getting status information, sending a checksum,
 * setting unit data and getting scale data.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface ICommandFactory
    {
        IGetStatusInformationCommand CreateGetStatusInformationCommand();
        ISendChecksumCommand CreateSendChecksumCommand();
        ISetUnitDataCommand CreateSetUnitDataCommand();
        IGetScaleDataCommand CreateGetScaleDataCommand();
    }
}
