namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Keeps the last instant payment (mStart) transaction number in setup under
    /// "instantpayment.sequence", with 0 when it is not set.
    /// </summary>
    internal class InstantPaymentMStartPersister : ISequencer
    {
        public int Load()
        {
            return Setup.Get("instantpayment.sequence", 0);
        }

        public void Save(int sequence)
        {
            Setup.Set("instantpayment.sequence", sequence);
        }
    }
}
