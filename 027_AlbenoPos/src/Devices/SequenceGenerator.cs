namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Hands out transaction numbers from 1 to 999999 (six digits, as the instant payment
    /// request sends them) and wraps back to 1, saving each new value through the sequencer.
    /// </summary>
    internal class SequenceGenerator : ISequencerGenerate
    {
        private const int boundary = 999999;
        private readonly ISequencer sequencer;

        internal SequenceGenerator(ISequencer sequencer)
        {
            this.sequencer = sequencer;
        }

        /// <summary>
        /// The stored value is the last number handed out, so a restart goes on after it.
        /// </summary>
        public int Next()
        {
            int sequence = sequencer.Load() + 1;
            if (sequence > boundary || sequence < 1)
                sequence = 1;

            sequencer.Save(sequence);
            return sequence;
        }
    }
}
