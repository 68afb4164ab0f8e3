/*
 * The scale data request is just two control bytes, StartCharacter.ENQ then EndCharacter.ENQ, with
 * no record number.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class ScaleDataRequestSerializer : IScaleDataRequestSerializer
    {
        #region IScaleDataRequestSerializer Members

        public byte[] Serialize()
        {
            var bytes = new byte[2];
            bytes[0] = (byte)StartCharacter.ENQ;
            bytes[1] = (byte)EndCharacter.ENQ;
            return bytes;
        }

        #endregion
    }
}
