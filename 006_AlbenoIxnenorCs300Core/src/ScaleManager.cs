/*
 * Carries out each scale operation as one round trip: take a fresh serializer from the factory,
 * send its bytes through the shared communicator, and deserialize the reply bytes into a Response.
 * Protocol outcomes are not acted on here; they are returned as response statuses for the checking
 * commands. The communicator's timeout is rethrown as System.TimeoutException with the original as
 * inner exception, and other exceptions, such as deserialization failures, pass through.
 */
using System;
using System.IO.Ports;

using Albeno.Commons.Communication;
using Albeno.Commons.Binary;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ScaleManager : IScaleManager
    {
        private readonly IUnitValidator unitValidator;
        private readonly ICrc16 crc16;
        private readonly IBitwiseRotator bitwiseRotator;

        private readonly IRequestSerializerFactory serializerFactory;
        private readonly ICommunicator communicator;
        private readonly IResponseDeserializer deserializer;

        internal ScaleManager(
            IUnitValidator unitValidator,
            ICrc16 crc16,
            IBitwiseRotator bitwiseRotator,
            IRequestSerializerFactory serializerFactory, 
            ICommunicator communicator,
            IResponseDeserializer deserializer)
        {
            this.unitValidator = unitValidator;
            this.crc16 = crc16;
            this.bitwiseRotator = bitwiseRotator;

            this.serializerFactory = serializerFactory;
            this.communicator = communicator;
            this.deserializer = deserializer;
        }

        #region IScaleManager Members

        public Response SetUnitData(Unit unit)
        {
            // Validation runs before any I/O, so an invalid unit throws InvalidUnitException
            // without touching the port.
            if (!unitValidator.Validate(unit))
            {
                throw new InvalidUnitException(string.Format("Invalid Unit: {0}", unit));
            }

            try
            {
                IUnitDataSerializer serializer = serializerFactory.CreateUnitDataSerializer();
                var response = communicator.Send(serializer.Serialize(unit));

                return deserializer.Deserialize(response);
            }
            catch (CommunicationTimeout e)
            {
                throw new TimeoutException("Communication timeout has been expired.", e);
            }
        }

        public Response GetScaleData()
        {
            try
            {
                IScaleDataRequestSerializer serializer = serializerFactory.CreateScaleDataRequestSerializer();
                var response = communicator.Send(serializer.Serialize());

                return deserializer.Deserialize(response);
            }
            catch (CommunicationTimeout e)
            {
                throw new TimeoutException("Communication timeout has been expired.", e);
            }
        }

        /// <summary>
        /// Both values sent derive from the one configured checksum and from the two rotation
        /// counts taken from the scale's checksum request.
        /// </summary>
        public Response SendChecksum(ushort checksum, byte leftRotation, byte rightRotation)
        {
            // The CRC is taken of the unrotated checksum, before either rotation.
            ushort checksumPrime = crc16.Calculate(checksum);

            // The checksum is rotated left by the left count and its CRC right by the right count;
            // these become the frame's checksum and correction value.
            var left = bitwiseRotator.RotateLeft(checksum, leftRotation);
            var right = bitwiseRotator.RotateRight(checksumPrime, rightRotation);

            try
            {
                IChecksumRequestSerializer serializer = serializerFactory.CreateChecksumRequestSerializer();
                var response = communicator.Send(serializer.Serialize(left, right));

                return deserializer.Deserialize(response);
            }
            catch (CommunicationTimeout e)
            {
                throw new TimeoutException("Communication timeout has been expired.", e);
            }
        }

        public Response GetStatusInformation()
        {
            try
            {
                IStatusInformationRequestSerializer serializer = serializerFactory.CreateStatusInformationRequestSerializer();
                var response = communicator.Send(serializer.Serialize());

                return deserializer.Deserialize(response);
            }
            catch (CommunicationTimeout e)
            {
                throw new TimeoutException("Communication timeout has been expired.", e);
            }
        }

        #endregion
    }
}
