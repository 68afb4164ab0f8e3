/*
 * Contract for building one byte array from text, single bytes and byte arrays.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IByteArrayBuilder
    {
        void Append(string text);

        void Append(byte b);

        void Append(byte[] bytes);

        int Length { get; }

        byte[] ToArray();
    }
}
