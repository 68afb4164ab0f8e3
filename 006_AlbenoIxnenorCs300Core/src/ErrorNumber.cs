/*
 * Two-character ASCII error codes as read from bytes 4–5 of a status reply. They are the keys of
 * ErrorMapper's dictionary, so each value must be unique. By their names they group in tens:
 * general faults, rejected request data, weighing state, then weight range.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ErrorNumber
    {
        public const string NoError = "00";
        public const string GeneralError = "01";
        public const string ParityOrBufferOverflowError = "02";
        public const string InvalidRecordNumber = "10";
        public const string InvalidUnitPrice = "11";
        public const string InvalidTareValue = "12";
        public const string InvalidText = "13";
        public const string ScaleInMotion = "20";
        public const string ScaleNoMotionSinceLastWeighting = "21";
        public const string MeasurementNotFinished = "22";
        public const string ScaleInMinimumRange = "30";
        public const string ScaleInUnderloadRange = "31";
        public const string ScaleInOverloadRange = "32";
    }
}
