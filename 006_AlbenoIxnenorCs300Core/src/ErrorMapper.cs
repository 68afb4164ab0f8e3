/*
 * Translates the two-character error codes in status replies into ErrorType values, and ErrorType
 * values into the exceptions the checking commands throw. One dictionary, filled once in the
 * constructor, serves every lookup. ShouldRetry marks the error types that become
 * MeasurementNotFinished, the one exception the repeatable scale data command retries.
 */
using System.Collections.Generic;
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ErrorMapper : IErrorMapper
    {
        private readonly Dictionary<string, ErrorType> map = new Dictionary<string, ErrorType>();

        public ErrorMapper()
        {
            Initialize();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each ErrorNumber code must
        /// stay distinct.
        /// </summary>
        private void Initialize()
        {
            map.Add(ErrorNumber.NoError, ErrorType.NoError);
            map.Add(ErrorNumber.GeneralError, ErrorType.GeneralError);
            map.Add(ErrorNumber.ParityOrBufferOverflowError, ErrorType.ParityOrBufferOverflowError);
            map.Add(ErrorNumber.InvalidRecordNumber, ErrorType.InvalidRecordNumber);
            map.Add(ErrorNumber.InvalidUnitPrice, ErrorType.InvalidUnitPrice);
            map.Add(ErrorNumber.InvalidTareValue, ErrorType.InvalidTareValue);
            map.Add(ErrorNumber.InvalidText, ErrorType.InvalidText);
            map.Add(ErrorNumber.ScaleInMotion, ErrorType.ScaleInMotion);
            map.Add(ErrorNumber.ScaleNoMotionSinceLastWeighting, ErrorType.ScaleNoMotionSinceLastWeighting);
            map.Add(ErrorNumber.MeasurementNotFinished, ErrorType.MeasurementNotFinished);
            map.Add(ErrorNumber.ScaleInMinimumRange, ErrorType.ScaleInMinimumRange);
            map.Add(ErrorNumber.ScaleInUnderloadRange, ErrorType.ScaleInUnderloadRange);
            map.Add(ErrorNumber.ScaleInOverloadRange, ErrorType.ScaleInOverloadRange);
        }

        #region IErrorMapper Members

        /// <summary>
        /// The indexer throws KeyNotFoundException for a code not added above, for example "99", so
        /// an unknown status reply surfaces as that exception from the deserializer.
        /// </summary>
        public ErrorType Get(string errorNumber)
        {
            return map[errorNumber];
        }

        /// <summary>
        /// Several device codes collapse into one exception: any of the three invalid-data errors
        /// gives InvalidUnitData, and motion or an unfinished measurement both give
        /// MeasurementNotFinished.
        /// </summary>
        public ScaleException CreateException(ErrorType type)
        {
            switch (type)
            {
                case ErrorType.GeneralError:
                case ErrorType.ParityOrBufferOverflowError:
                case ErrorType.InvalidRecordNumber:
                    return new DeviceGeneralError();
                case ErrorType.InvalidUnitPrice:
                case ErrorType.InvalidTareValue:
                case ErrorType.InvalidText:
                    return new InvalidUnitData();
                case ErrorType.ScaleInMotion:
                case ErrorType.MeasurementNotFinished:
                    return new MeasurementNotFinished();
                case ErrorType.ScaleNoMotionSinceLastWeighting:
                    return new MeasurementMissing();
                case ErrorType.ScaleInMinimumRange:
                    return new ZeroMeasurement();
                case ErrorType.ScaleInUnderloadRange:
                case ErrorType.ScaleInOverloadRange:
                    return new MeasurementError();
                // NoError and any unlisted value fall here, yielding a plain ScaleException whose
                // message names the type.
                default:
                    return new ScaleException(string.Format("Corresponding exception for {0} has not been found.", type));
            }
        }

        public bool ShouldRetry(ErrorType type)
        {
            return type == ErrorType.ScaleInMotion || type == ErrorType.MeasurementNotFinished;
        }

        #endregion
    }
}
