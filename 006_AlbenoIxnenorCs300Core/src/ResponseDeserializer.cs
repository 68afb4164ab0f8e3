/*
 * Turns one reply frame from the scale into a Response. CreateResponse picks the type from the
 * first byte or the record number, then Deserialize sets the status and, for data records, parses
 * the fields at fixed byte offsets. ACK and NAK frames carry no data and give only Ok or NotOk.
 * Malformed frames raise DeserializationException, and unknown error codes surface from the error
 * mapper's lookup.
 */
using System;
using System.Text;

using Albeno.Commons.Binary;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ResponseDeserializer : IResponseDeserializer
    {
        private readonly IErrorMapper errorMapper;

        public ResponseDeserializer(IErrorMapper errorMapper)
        {
            this.errorMapper = errorMapper;
        }

        #region IResponseDeserializer Members

        public Response Deserialize(byte[] bytes)
        {
            Response response = CreateResponse(bytes);

            // ACK and NAK are checked first; CreateResponse returned a plain Response for them.
            if (bytes[0] == (byte)EndCharacter.ACK)
            {
                response.Status = ResponseStatusType.Ok;
            }
            else if (bytes[0] == (byte)EndCharacter.NAK)
            {
                response.Status = ResponseStatusType.NotOk;
            }
            else if (response.GetType() == typeof(ChecksumResponse))
            {
                response.Status = ResponseStatusType.ChecksumRequested;
                SetChecksumResponseData((ChecksumResponse)response, bytes);
            }
            else if (response.GetType() == typeof(MeasuringResponse))
            {
                response.Status = ResponseStatusType.Ok;
                SetMeasuringResponseData((MeasuringResponse)response, bytes);
            }
            else if (response.GetType() == typeof(StatusInformationResponse))
            {
                SetStatusInformationData((StatusInformationResponse)response, bytes);
            }

            return response;
        }

        #endregion

        /// <summary>
        /// Byte 4 holds the status character; a character other than 0, 1 or 2 leaves
        /// ChecksumStatus at its default.
        /// </summary>
        private void SetChecksumResponseData(ChecksumResponse response, byte[] bytes)
        {
            char ch = (char)bytes[4];

            switch (ch)
            {
                case '0':
                    // invalid checksum, new data requested
                    response.ChecksumStatus = ChecksumResponseStatusType.Invalid;
                    break;
                case '1':
                    // checksum valid, processing
                    response.ChecksumStatus = ChecksumResponseStatusType.Valid;
                    break;
                case '2':
                    // valid checksum, correction request
                    response.ChecksumStatus = ChecksumResponseStatusType.ChecksumRequested;
                    SetChecksumRequestedResponseData(response, bytes);
                    break;
            }
        }

        /// <summary>
        /// Each rotation count is a single hex digit, so 'A' at byte 5 gives a left rotation of 10;
        /// a non-hex character throws FormatException.
        /// </summary>
        private void SetChecksumRequestedResponseData(ChecksumResponse response, byte[] bytes)
        {
            response.LeftRotation = byte.Parse(Encoding.ASCII.GetString(bytes, 5, 1), System.Globalization.NumberStyles.HexNumber);
            response.RightRotation = byte.Parse(Encoding.ASCII.GetString(bytes, 6, 1), System.Globalization.NumberStyles.HexNumber);
        }

        private void SetMeasuringResponseData(MeasuringResponse response, byte[] bytes)
        {
            SetMeasuringStatusType(response, bytes);
            SetMeasuringData(response, bytes);
        }

        private void SetMeasuringStatusType(MeasuringResponse response, byte[] bytes)
        {
            switch (bytes[4])
            {
                case (byte)'0':
                    response.MeasuringStatus = MeasuringStatusType.LbOz;
                    break;
                case (byte)'1':
                    response.MeasuringStatus = MeasuringStatusType.LbPercent;
                    break;
                case (byte)'2':
                    response.MeasuringStatus = MeasuringStatusType.LbFivePromilles;
                    break;
                case (byte)'3':
                    response.MeasuringStatus = MeasuringStatusType.Kg;
                    break;
                default:
                    throw new DeserializationException("Unknown measuring status.");
            }
        }

        /// <summary>
        /// Fields sit at fixed offsets: weight in bytes 6–10, unit price from byte 12, and total
        /// price after one more byte. With a five-digit unit price in 12–16, the total is read from
        /// 18–23; with six digits, from 19–24.
        /// </summary>
        private void SetMeasuringData(MeasuringResponse response, byte[] bytes)
        {
            int unitPriceLength = GetUnitPriceLength(bytes);

            // Five digits in thousandths: "01234" gives 1.234.
            response.Weight = Convert.ToSingle(Encoding.ASCII.GetString(bytes, 6, 5)) / 1000;
            // Prices are in hundredths: "01250" gives 12.5.
            response.UnitPrice = Convert.ToSingle(Encoding.ASCII.GetString(bytes, 12, unitPriceLength)) / 100;
            response.TotalPrice = Convert.ToSingle(Encoding.ASCII.GetString(bytes, 13 + unitPriceLength, 6)) / 100;
        }

        private void SetStatusInformationData(StatusInformationResponse response, byte[] bytes)
        {
            response.Error = errorMapper.Get(Encoding.ASCII.GetString(bytes, 4, 2));
        }

        private int GetUnitPriceLength(byte[] bytes)
        {
            // A five-digit unit price ends at byte 16, leaving ESC at 17; anything else at 17 is
            // taken as a sixth digit.
            if (bytes[17] == (byte)EndCharacter.ESC)
            {
                return 5;
            }

            return 6;
        }

        /// <summary>
        /// An empty array throws IndexOutOfRangeException on the first check. A data frame must
        /// start with STX and end with ETX, and its record number in bytes 1–2 must be one of the
        /// three reply records.
        /// </summary>
        private Response CreateResponse(byte[] bytes)
        {
            if (bytes[0] == (byte)EndCharacter.ACK || bytes[0] == (byte)EndCharacter.NAK)
            {
                return new Response();
            }

            if (bytes[0] == (byte)EndCharacter.STX && bytes[bytes.Length - 1] == (byte)EndCharacter.ETX)
            {
                if (Encoding.ASCII.GetString(bytes, 1, 2) == RecordNumber.ScaleDataResponse)
                {
                    return new MeasuringResponse();
                }
                else if (Encoding.ASCII.GetString(bytes, 1, 2) == RecordNumber.ChecksumResponse)
                {
                    return new ChecksumResponse();
                }
                else if (Encoding.ASCII.GetString(bytes, 1, 2) == RecordNumber.StatusInfoResponse)
                {
                    return new StatusInformationResponse();
                }
            }

            throw new DeserializationException("Invalid bytes array.");
        }
    }
}
