/*
 * Enumerates the error conditions numbered 0 to 12, running from no error through record, price,
 * tare and text faults to motion, measurement and weighing-range states.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    public enum ErrorType
    {
        NoError = 0,
        GeneralError = 1,
        ParityOrBufferOverflowError = 2,
        InvalidRecordNumber = 3,
        InvalidUnitPrice = 4,
        InvalidTareValue = 5,
        InvalidText = 6,
        ScaleInMotion = 7,
        ScaleNoMotionSinceLastWeighting = 8,
        MeasurementNotFinished = 9,
        ScaleInMinimumRange = 10,
        ScaleInUnderloadRange = 11,
        ScaleInOverloadRange = 12
    }
}
