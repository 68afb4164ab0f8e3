
/*
 * Returns the EFT sequence setting minus one, so 5 yields 4, while 0, also the default, yields
 * 9999.
 */
namespace Albeno.Pos.UI.Forms
{
    class GetLastSequenceNumber : IGetLastSequenceNumber
    {
        private const ushort boundary = 9999;
        public ushort SequenceNumber()
        {
            int sequence = Setup.Get("eft.sequence", 0);
            if (sequence == 0)
                return boundary;

            sequence--;
            return ((ushort)sequence);

        }
    }
}
